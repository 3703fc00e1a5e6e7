/*
 * One node of an upgrade tree. Its rank is stored in PlayerPrefs under key, and the length of
 * rankCosts is the maximum rank. Awake resolves the linked GameObjects to Upgrade parents and
 * children. RefreshContent caches whether enough parents are complete and whether
 * UpgradesMenu.UnusedStars covers the next rank, then builds the rich-text tooltip. Render draws
 * the button: a left click buys a rank and a right click refunds one, and each change saves and
 * raises RankChanged.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class Upgrade : MonoBehaviour
{
    #region Public fields

    public string title;

    public Texture icon;

    public string key;

    public string descrition;

    /// <summary>
    /// Entry i is the star price of going from rank i to i + 1. The default is a single rank
    /// costing 1.
    /// </summary>
    public int[] rankCosts = new int[] { 1 };

    public List<GameObject> parentGameObjects = new List<GameObject>();
    private List<Upgrade> parents = new List<Upgrade>();

    public List<GameObject> childGameObjects = new List<GameObject>();
    private List<Upgrade> children = new List<Upgrade>();

    /// <summary>
    /// When true, any one complete parent unlocks this upgrade. Otherwise every parent must be
    /// complete.
    /// </summary>
    public bool onlyRequireOneParent;

    public Rect position;

    #endregion

    #region Private fields

    private GUIContent _content = new GUIContent();

    /// <summary>
    /// Both flags are cached by RefreshContent and stay stale until it runs again.
    /// </summary>
    private bool _enoughParentsComplete;

    private bool _enoughStars;

    #endregion

    #region Events

    public event Action RankChanged;
    #endregion

    #region Properties

    public int Rank
    {
        get { return PlayerPrefs.GetInt(key, 0); }
        set
        {
            // Clamped to 0..rankCosts.Length. With three costs, setting 5 stores 3. Nothing is
            // saved or raised unless the stored value actually changes.
            value = Mathf.Clamp(value, 0, rankCosts.Length);

            if (Rank != value)
            {
                PlayerPrefs.SetInt(key, value);
                PlayerPrefs.Save();

                // This upgrade refreshes itself before listeners run, so handlers see its new
                // state.
                RefreshContent();

                if (RankChanged != null)
                {
                    RankChanged();
                }
            }
        }
    }

    public bool CanIncrease // has all it needs to increase (doesn't include limits)
    {
        get
        {
            return _enoughParentsComplete && _enoughStars;
        }
    }

    private bool IsComplete // has enough ranks to be considered complete
    {
        get { return Rank == rankCosts.Length; }
    }

    #endregion

    #region Methods

    #region Init
    private void Awake()
    {
        _content.image = icon;

        for (int i = 0; i < parentGameObjects.Count; i++)
        {
            parents.Add(parentGameObjects[i].GetComponent<Upgrade>());
        }

        for (int i = 0; i < childGameObjects.Count; i++)
        {
            children.Add(childGameObjects[i].GetComponent<Upgrade>());
        }
    }
    #endregion

    /// <summary>
    /// Refunding is blocked at rank 0, or while any child still relies on this upgrade to keep its
    /// rank.
    /// </summary>
    private bool CanDecrease()
    {
        bool toR = true;

        if (Rank == 0) toR = false;
        else
        {
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].NeedsParent())
                {
                    toR = false;
                    break;
                }
            }
        }

        return toR;
    }

    private bool NeedsParent() // If this needs a parent to maintain a rank above 0
    {
        bool toR = true;

        // A child at rank 0 needs nothing. With onlyRequireOneParent, more than one complete
        // parent means another parent still backs it: two complete parents give false, one gives
        // true.
        if (Rank == 0 || (onlyRequireOneParent && NumParentsComplete() > 1))
        {
            toR = false;
        }

        return toR;
    }

    private void Start()
    {
        RefreshContent();
    }

    public void RefreshContent()
    {
        _enoughStars = false;
        _enoughParentsComplete = EnoughParentsComplete();

        if(!IsComplete)
        {
            // rankCosts[Rank] is only valid below the maximum rank, hence the guard. Leaving
            // _enoughStars false at the maximum also makes CanIncrease false. With costs {1,2} at
            // rank 1, it needs 2 unused stars.
            _enoughStars = UpgradesMenu.UnusedStars >= rankCosts[Rank];
        }

        StringBuilder s = new StringBuilder();

        // Line 1
        s.AppendLine(string.Format("<color=cyan><size=20>{0}</size></color>", Lang.GetText(title)));

        // Line 2
        s.AppendLine(Lang.GetText(descrition));

        // Line 3
        s.Append(string.Format("\n{0}: {1}/{2}", Lang.GetText("Rank"), Rank, rankCosts.Length));

        // Line 4
        if (_enoughParentsComplete)
        {
            if (!IsComplete)
            {
                s.Append(string.Format("\n{0}: ", Lang.GetText("Cost")));

                if (_enoughStars)
                {
                    s.Append("<color=lime>");
                }
                else
                {
                    s.Append("<color=red>");
                }

                s.Append(rankCosts[Rank]);
                s.Append("</color>");
            }
        }
        else
        {
            // Each parent goes on its own line, lime when complete and red otherwise.
            s.Append(string.Format("\n{0}:", Lang.GetText("Requires")));

            for (int i = 0; i < parents.Count; i++)
            {
                s.AppendLine();

                if (parents[i].IsComplete)
                {
                    s.Append("<color=lime>");
                }
                else
                {
                    s.Append("<color=red>");
                }
                
                s.Append(Lang.GetText(parents[i].title));
                s.Append("</color>");

                // OR goes after every parent except the last, and only when one parent is enough.
                if (i < parents.Count - 1 && onlyRequireOneParent)
                {
                    s.Append(string.Format(" {0}", Lang.GetText("OR")));
                }
            }
        }

        _content.tooltip = s.ToString();
    }

    public void Render()
    {
        GUIStyle style = GUI.skin.button;

        if (!_enoughParentsComplete) style = GUI.skin.FindStyle("Locked");
        else if (IsComplete) style = GUI.skin.FindStyle("Active");
        else if (_enoughStars) style = GUI.skin.FindStyle("Ready");
        else style = GUI.skin.FindStyle("NeedEnergy");

        GUI.BeginGroup(position);
        
        if (GUI.Button(new Rect(0, 0, position.width, position.height), _content, style))
        {
            // Button 0 is the left mouse button and 1 is the right. The stars change before Rank,
            // because the setter's refresh reads UnusedStars. The refund uses the price of the
            // rank being removed: with costs {1,2,3} at rank 2, it returns 2.
            if (Event.current.button == 0 && CanIncrease)
            {
                UpgradesMenu.UnusedStars -= rankCosts[Rank];
                Rank++;
            }
            else if (Event.current.button == 1 && CanDecrease())
            {
                UpgradesMenu.UnusedStars += rankCosts[Rank - 1];
                Rank--;
            }
        }

        // The x position centres the counter in the width less 20 pixels.
        if (rankCosts.Length > 1)
        {
            GUIContent label = new GUIContent(string.Format("{0}/{1}", Rank, rankCosts.Length));
            Vector2 size = GUI.skin.label.CalcSize(label);
            GUI.Label(new Rect((position.width - 20 - size.x) / 2, position.height - size.y, size.x, size.y), label);
        }

        GUI.EndGroup();
    }

    private int NumParentsComplete()
    {
        int toR = 0;

        for (int i = 0; i < parents.Count; i++)
        {
            if (parents[i].IsComplete)
            {
                toR++;
            }
        }

        return toR;
    }

    /// <summary>
    /// With no parents, all-required mode gives true (0 == 0), while onlyRequireOneParent gives
    /// false.
    /// </summary>
    private bool EnoughParentsComplete()
    {
        bool toR = false;

        int num = NumParentsComplete();

        if (onlyRequireOneParent)
        {
            toR = num > 0;
        }
        else
        {
            toR = num == parents.Count;
        }

        return toR;
    }

    #endregion
}
