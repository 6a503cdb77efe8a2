/*
 * Checks how localised text reaches the game's text components: labels built under an inactive
 * screen get their text when it activates, long texts wrap to a width, unknown ids show between
 * asterisks, and a culture change flips right-to-left helpers, sprites, fonts and anchors, then
 * flips them back. Each test builds an engine world and registers the start's assets first.
 */
using System.Linq;
using System.Text;
using Quaravel;
using Quaravel.Localisation;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Texts and culture changes as the game's screens use them (002_EVDAFEN with
	// Quaravel.Localisation over the framework's LanguageManager).
	public class LocalisationTests
	{
		[Fact]
		public void MenuAutoTextShowsTheFilesTextWrappedAndMarksAMissingId()
		{
			// When Sandbox.Run has run this test itself it returns true and this call stops here,
			// so the asserts run only in the call that gets false.
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			Start.Assets.Register();
			// Labels as a saved screen holds them: they wake when the screen first shows.
			GameObject screen = new GameObject("Screen");
			screen.SetActive(false);
			tk2dTextMesh back = Start.Make.Label(screen, "Back", 0f, 0f, 0.08f, "gn.back");
			tk2dTextMesh page = Start.Make.Label(screen, "Page", 0f, 0f, 0.08f, "is.page.0", 2f);
			tk2dTextMesh missing = Start.Make.Label(screen, "Missing", 0f, 0f, 0.08f, "no.such.id");
			screen.SetActive(true);

			Assert.Equal("Back", back.text);
			Assert.Equal("***no.such.id***", missing.text);
			string[] lines = page.text.Split('\n');
			Assert.True(lines.Length > 1);
			// Joining the wrapped lines with single spaces gives back the file's text, so wrapping
			// only turned spaces into line breaks.
			Assert.Equal(LocalisationManager.Instance.GetTextValue("is.page.0"), string.Join(" ", lines));
			// The width argument 2f passed when the label was made is the limit each wrapped
			// line's estimated mesh width must stay within.
			Assert.All(lines, line => Assert.True(page.GetEstimatedMeshBoundsForString(line).size.x <= 2f));
		}

		[Fact]
		public void CultureChangeReachesRightToLeftHelpersAndFonts()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			Start.Assets.Register();
			EngineHost.RegisterAsset("Languages/ar", new TextAsset(Encoding.UTF8.GetBytes("gn.back=رجوع\n")));
			GameObject screen = new GameObject("Screen");
			screen.SetActive(false);
			GameObject arrow = Start.Make.Child(screen, "Arrow", 0.5f, 0.2f);
			tk2dSprite sprite = arrow.AddComponent<tk2dSprite>();
			RightToLeftHelper helper = arrow.AddComponent<RightToLeftHelper>();
			Start.Make.Field(helper, "_flipSprite", true);
			helper.FlipPosition = true;
			DynamicFont label = Start.Make.Font(Start.Make.Child(screen, "Label"), 0.06f, TextAnchor.MiddleLeft, "gn.back");
			screen.SetActive(true);
			EngineHost.Frame();
			Assert.Equal("Back", label.GetTextMesh().text);

			LocalisationManager.Instance.ChangeCulture(new QuaravelCultureInfo("ar"));
			// Under "ar" the helper negates x (0.5 becomes -0.5) and keeps y at 0.2. The sprite's
			// x scale goes to -1, the font shows the registered text with its characters reversed,
			// and MiddleLeft becomes MiddleRight.
			Assert.Equal(new Vector3(-0.5f, 0.2f, 0f), arrow.transform.localPosition);
			Assert.Equal(-1f, sprite.scale.x);
			Assert.Equal(new string("رجوع".Reverse().ToArray()), label.GetTextMesh().text);
			Assert.Equal(TextAnchor.MiddleRight, label.GetTextMesh().anchor);

			LocalisationManager.Instance.ChangeCulture(new QuaravelCultureInfo("en"));
			Assert.Equal(new Vector3(0.5f, 0.2f, 0f), arrow.transform.localPosition);
			Assert.Equal(1f, sprite.scale.x);
			Assert.Equal("Back", label.GetTextMesh().text);
		}
	}
}
