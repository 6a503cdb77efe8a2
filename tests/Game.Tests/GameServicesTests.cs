using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The game's services, data and gameplay classes (002_EVDAFEN), each as the game joins them.
	public class GameServicesTests
	{
		[Fact]
		public void LevelGeneratorBuildsPlatformsAndRecyclesThemAsTheTowerRises()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			Start.Assets.Register();
			// As GameController builds it, and updates it with the camera's view (480 px high).
			LevelGenerator level = new LevelGenerator(Start.Assets.FloorSprites, Start.Assets.SignFont);
			level.UpdateToHeight(480, 0);
			Platform ground = level.GetPlatformBelowHeight(0);
			Assert.Equal(640f, ground.GetEndPosition().x - ground.GetStartPosition().x);
			Assert.NotNull(level.GetPlatformBelowHeight(9 * 80));

			for (int bottom = 40; bottom <= 8000; bottom += 40)
			{
				level.UpdateToHeight(bottom + 480, bottom);
				EngineHost.Frame();
			}
			Assert.Null(level.GetPlatformBelowHeight(99 * 80));
			Platform hundred = level.GetPlatformBelowHeight(100 * 80);
			Assert.Equal(100, hundred.FloorNumber);
			Assert.Equal(Converter.PixelToWorld(8000f), hundred.transform.position.y, 4);
			tk2dTextMesh sign = hundred.GetComponentInChildren<tk2dTextMesh>();
			Assert.Equal("100", sign.text);
			Assert.True(sign.GetComponent<Renderer>().enabled);
			Assert.Contains(hundred.GetComponentsInChildren<tk2dSprite>(), s => s.spriteId == 4 * 1 + 3);
			Assert.False(level.GetPlatformBelowHeight(101 * 80).GetComponentInChildren<tk2dTextMesh>().GetComponent<Renderer>().enabled);

			// 110 floors of 12 tiles or more were built from 16 platforms and a few hundred tiles.
			Assert.Equal(16, UnityEngine.Object.FindObjectsOfType<Platform>().Length);
			Assert.InRange(UnityEngine.Object.FindObjectsOfType<tk2dSprite>().Length, 196, 300);
		}
	}
}
