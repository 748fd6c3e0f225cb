/*
 * Yes/no prompt: each button makes its callback from Init the close callback and closes. A button
 * tapped before Init passes a null callback.
 */
using UnityEngine;


public class MenuSubmit : Menu
{
		System.Action actionSubmit;
		System.Action actionDecline;

		override protected void init ()
		{
				Menu.attachTapAction (gameObject, "button-yes", onYes);
				Menu.attachTapAction (gameObject, "button-no", onNo);
		}

		private void onYes ()
		{
				this.onKillAction = actionSubmit;
				Close ();
		}

		private void onNo ()
		{
				this.onKillAction = actionDecline;
				Close ();
		}

		public void Init (System.Action actionSubmit, System.Action actionDecline)
		{
				this.actionSubmit = actionSubmit;
				this.actionDecline = actionDecline;
		}
}
