/*
 * Draws a single GUI button, in edit mode as well as play mode, that opens the configured address
 * when clicked. The rectangle is read according to the anchor, as an offset from the matching
 * screen edge or centre. It is then shifted by the transform's x and y, taken as pixels. The
 * content is built once in Awake, so later changes to text, image or tooltip are not shown.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUIButton : MonoBehaviour
{
    public Rect position;
    public Texture2D image;
    public string text = string.Empty;
    public string tooltip = string.Empty;

    private GUIContent content;

    public string address;
    public TextAnchor anchor;
    
    public GUISkin skin;
    public string styleName;

    private void Awake()
    {
        content = new GUIContent(text, image, tooltip);

        if (!address.StartsWith("http://") && !address.StartsWith("https://"))
        {
            address = "http://" + address;
        }
    }

    private void OnGUI()
    {
        if (skin != null)
        {
            GUI.skin = skin;
        }
        
        GUIStyle style = null;
        
        if (styleName != null)
        {
            style = GUI.skin.FindStyle(styleName);
        }

        // Falls back to the skin's plain button style when no style name is set or the lookup
        // returns null.
        if (style == null)
        {
            style = GUI.skin.button;
        }
        
        var localPosition = position;

        if (anchor == TextAnchor.UpperCenter || anchor == TextAnchor.MiddleCenter || anchor == TextAnchor.LowerCenter)
        {
            // Centre anchors treat x as an offset from the centred position: screen width 800,
            // button width 100 and x 0 give 350.
            localPosition.x += (Screen.width - position.width)/2;
        }
        else if (anchor == TextAnchor.UpperRight || anchor == TextAnchor.MiddleRight || anchor == TextAnchor.LowerRight)
        {
            // Right anchors treat x as the gap to the right edge: screen width 800, x 10 and
            // button width 100 give 690. The y cases below work the same way, using the screen
            // height.
            localPosition.x = Screen.width - position.x - position.width;
        }

        if (anchor == TextAnchor.MiddleLeft || anchor == TextAnchor.MiddleCenter || anchor == TextAnchor.MiddleRight)
        {
            localPosition.y += (Screen.height - position.height)/2;
        }
        else if (anchor == TextAnchor.LowerLeft || anchor == TextAnchor.LowerCenter || anchor ==TextAnchor.LowerRight)
        {
            localPosition.y = Screen.height - position.y - position.height;
        }

        localPosition.x += transform.position.x;
        localPosition.y += transform.position.y;
        
        if (GUI.Button(localPosition, content, style))
        {
            // Web player builds open the address in a new browser window through page script;
            // other platforms use OpenURL.
            if (Application.isWebPlayer)
            {
                Application.ExternalEval("window.open('" + address + "','_blank')");
            }
            else
            {
                Application.OpenURL(address);
            }
        }
    }
}
