/*
 * Language toggle shown fully opaque when its language is current and at 0.3 alpha otherwise;
 * Update_This keeps that in step with PUBLIC.language, and a tap that turns it on selects and
 * saves the language.
 */
using UnityEngine;

public class ControlLanguage : TouchObject 
{
	public Language language;
	bool state;
	

	void Start () 
	{
		if(PUBLIC.language == language)
			SetState(true);
		else
			SetState(false);
	}

	void SetState(bool active)
	{
		state = active;
		
		if(active)
		{
			SetAlpha(1);
		}
		else
		{
			SetAlpha(0.3f);
		}
	}
	
	protected override void Update_This ()
	{
		if(PUBLIC.language != language && state)
		{
			SetState(false);
		}

		if(PUBLIC.language == language && !state)
		{
			SetState(true);
		}
	}

	protected override void onTapAction ()
	{
		// Tapping the active button dims it, but Update_This restores it on its next run because
		// PUBLIC.language is unchanged.
		SetState(!state);

		if(state)
		{
			PUBLIC.language = language;
			ACCOUNT.SetLanguage(language);
			ACCOUNT.Save();
		}
	}
}
