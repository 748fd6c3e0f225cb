/*
 * Shows the localized score label, a colon, and the account score.
 */
using UnityEngine;

public class ControlScore : ControlText 
{
	protected override string getStringValue ()
	{
		return RecordLocalization.getStringLoc("score").getString() + ": " + ACCOUNT.GetScore();
	}
}
