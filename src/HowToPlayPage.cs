/*
 * Base for help pages linked as a chain. Awake resolves the previous and next page components from
 * inspector-assigned objects and leaves either one null when unassigned.
 */
using UnityEngine;

public abstract class HowToPlayPage : MenuBase
{
	public GameObject prevPageGO;
	public GameObject nextPageGO;
	
	public HowToPlayPage PrevPage { get; private set; }
	public HowToPlayPage NextPage { get; private set; }

	protected override void Awake ()
	{
		base.Awake ();
		if (prevPageGO != null) {
			PrevPage = prevPageGO.GetComponent<HowToPlayPage>();
		}
		if (nextPageGO != null) {
			NextPage = nextPageGO.GetComponent<HowToPlayPage>();
		}
	}

	protected abstract override void OnChildGUI ();
}
