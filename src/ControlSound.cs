/*
 * Sound button that loads its state from the account and, on tap, saves the button's state as the
 * sound setting.
 */
using UnityEngine;

public class ControlSound : ObjectButton 
{
	bool muted = false;
	bool mute;

	protected override void Init ()
	{
		if(ACCOUNT.GetSoundState())
		{
			SetState(true);
			mute = false;
		}
		else
		{
			SetState(false);
			mute = true;
		}
	}
	
	protected override void onTap ()
	{
		if(GetState())
		{
			mute = false;
		}
		else
		{
			mute = true;
		}

		muted = mute;
		ACCOUNT.SetSoundState(!muted);
		ACCOUNT.Save();
	}
}
