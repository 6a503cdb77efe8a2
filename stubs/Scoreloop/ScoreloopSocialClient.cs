// Stand-in for the Scoreloop social plugin (Scoreloop.CoreSocial.API): a social platform that is never signed in,
// like the engine stand-in's Local one.
using UnityEngine.SocialPlatforms;

namespace Scoreloop.CoreSocial.API
{
	public class ScoreloopSocialClient : Local
	{
		public static ISocialPlatform Create()
		{
			return new ScoreloopSocialClient();
		}
	}
}
