// Stand-in for the Google Play Games plug-in (GooglePlayGames). The sign-in service is not rebuilt
// here: the server auth code is derived from the user signed in through Social.localUser, and there
// is none when nobody is.
using System;
using System.Text;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform ();

		public string GetServerAuthCode ()
		{
			if (!Social.localUser.authenticated) return null;
			return "4/" + Convert.ToBase64String (Encoding.UTF8.GetBytes (Social.localUser.userName));
		}
	}
}
