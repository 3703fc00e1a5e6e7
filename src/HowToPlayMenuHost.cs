/*
 * Hosts the how-to-play pages. Awake collects every HowToPlayPage component under this object.
 * Enabling the host resets the pages so that only the first is enabled. Each GUI pass draws
 * Previous and Next buttons that follow the current page's own links, not the array order.
 */
using UnityEngine;

public class HowToPlayMenuHost : MenuBase
{
    private HowToPlayPage[] _pages;

    private HowToPlayPage _currentPage;

    protected override void Awake()
    {
        base.Awake();
        // Pages are collected only once, so pages added later are not included; the first page
        // found becomes the start page.
        _pages = gameObject.GetComponentsInChildren<HowToPlayPage>();
    }

    protected override void OnEnabled()
    {
        // Every page gets a rightward slide direction and is disabled with true passed, before the
        // first page is enabled. At least one child page is required, because _pages[0] is read
        // right after.
        for (var i = 0; i < _pages.Length; ++i)
        {
            _pages[i].slideDirection = Direction.Right;
            _pages[i].Disable(true);
        }

        _currentPage = _pages[0];
        _currentPage.Enable(true);
    }

    protected override void OnChildGUI()
    {
        if (_currentPage.PrevPage != null)
        {
            // Previous sits right-aligned in the left half of a 60-pixel bottom strip, and Next
            // sits left-aligned in the right half, with 10 pixels on each side of the centre.
            GUILayout.BeginArea(new Rect(0, Screen.height - 60, Screen.width/2, 60));
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button(Lang.GetText("Previous"), GUILayout.Height(60)))
            {
                // SwapMenu is called on the outgoing page before _currentPage moves, because the
                // target page is read from that outgoing page.
                _currentPage.SwapMenu(_currentPage.PrevPage);
                _currentPage = _currentPage.PrevPage;
            }
            GUILayout.Space(10);
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }

        if (_currentPage.NextPage != null)
        {
            GUILayout.BeginArea(new Rect(Screen.width/2, Screen.height - 60, Screen.width/2, 60));
            GUILayout.BeginHorizontal();
            GUILayout.Space(10);
            if (GUILayout.Button(Lang.GetText("Next"), GUILayout.Height(60)))
            {
                _currentPage.SwapMenu(_currentPage.NextPage);
                _currentPage = _currentPage.NextPage;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }
    }
}
