/*
 * Music button that mirrors SoundManager's mute state, updating its own state whenever that
 * changes elsewhere; a tap mutes or unmutes from the button state and stores the result in the
 * account.
 */
using UnityEngine;

public class ControlMusic : ObjectButton 
{	
	bool muted = false;
	
	protected override void Init ()
	{
		muted = SoundManager.MANAGER.isMuted();
			
		if(muted)
			SetState(false);
		else
			SetState(true);
	}
	
	protected override void Update_This ()
	{
		bool mute = SoundManager.MANAGER.isMuted();
		if(mute != muted)
		{	
			SetState(!mute);
			
			muted = mute;
		}
	}

	protected override void onTap ()
	{
		if(GetState())
		{
			SoundManager.MANAGER.Unmute();
		}
		else
		{
			SoundManager.MANAGER.Mute();
		}
		
		muted = SoundManager.MANAGER.isMuted();
		ACCOUNT.SetMusicState(!muted);
		ACCOUNT.Save();
	}
}
