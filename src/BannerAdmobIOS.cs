/*
 * Adds nothing to BANNER, so it runs with the base default methods.
 */
using UnityEngine;

public class BannerAdmobIOS : BANNER 
{
}
