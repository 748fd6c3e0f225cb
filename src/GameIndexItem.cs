/*
 * Draws one level tile of the index and reports taps on it. Redraw fills in the 1-based level
 * number, the picture, the lock state and the stars. onTapAction passes the level id to the
 * callback given to Init, or null for a tile with no level.
 */
using UnityEngine;

public class GameIndexItem : TouchObject
{
	RecordLevel recordLevel;
	System.Action<string> onTap;
	GameObject txtLockObj;
	SpriteTextureMap2D pic;

	public void Init(RecordLevel recordLevel, System.Action<string> onTap)
	{
		this.recordLevel = recordLevel;
		this.onTap = onTap;
		Redraw();
	}

	public void Redraw()
	{
		// The child lookups are cached on the first Redraw.
		if( txtLockObj == null ) txtLockObj = findWithNameDeep("txt-locked");
		if( pic == null ) pic = findWithNameDeep("pic").GetComponent<SpriteTextureMap2D>();
		if( null != recordLevel ) {
			int level_index = LEVELS.GetLevelIndex( recordLevel.id );
			MenuClass.SetText( gameObject, "txt-number", (level_index+1).ToString() );
			pic.gameObject.SetActive(true);
			pic.setPictureName( recordLevel.pic + ".png" );
			if( txtLockObj != null ) txtLockObj.SetActive(false);
			RecordLevel prev = LEVELS.GetPreviousLevel( recordLevel.id );
			// The tile is unlocked if it is the first level overall or the previous level has at
			// least one star. Locked tiles are dimmed and lose their collider, so they cannot be
			// tapped.
			if( level_index < 1 || (prev != null && ACCOUNT.GetStars( prev.id ) > 0) ) {
				pic.setAlpha( 1 );
				GetComponent<Collider>().enabled = true;
			}
			else {
				pic.setAlpha( 0.3f );
				GetComponent<Collider>().enabled = false;
			}
			setStars( ACCOUNT.GetStars( recordLevel.id ) );
		} else {
			outLockedInFree();
		}
	}

	void outLockedInFree()
	{
		if( pic != null ) pic.gameObject.SetActive(false);
		if( txtLockObj != null ) txtLockObj.SetActive(true);
		setStars(0);
	}

	void setStars(int stars)
	{
		for( int i = 0; i < 3; i ++ ) {
			SpriteTextureMap2D star = findWithNameDeep("star-" + (i+1)).GetComponent<SpriteTextureMap2D>();
			star.gameObject.SetActive(true);
			// Zero stars hides all three. Otherwise the first stars entries are full and the rest
			// empty: 2 gives full, full, empty.
			if( stars < 1 ) star.gameObject.SetActive(false);
			else if( i + 1 <= stars ) star.setPictureName( "star-full.png" );
			else star.setPictureName( "star-empty.png" );
		}
	}

	protected override void onTapAction()
	{
		if( onTap != null ) {
			if( recordLevel != null ) onTap(recordLevel.id);
			else onTap(null);
		}
	}
}
