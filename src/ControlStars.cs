/*
 * Shows the account's star count; the empty onTapAction replaces the inherited tap behaviour.
 */
using UnityEngine;

public class ControlStars : ControlText 
{
	protected override string getStringValue ()
	{
		return ACCOUNT.GetStars().ToString();
	}

	protected override void onTapAction ()
	{
	}
}
