/*
 * xUnit tests drive the billboard scene through Harness. One test points the mouse at an advert's
 * screen position and checks that its caption is shown and that a click opens its link. The other
 * two check that a missing picture leaves that billboard's renderer with no texture, and that a
 * data file with five fields leaves every caption empty.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BillboardTests {
	static Renderer[] Renderers () {
		return Harness.Find<AdvertsController>().adRenderers;
	}

	[Fact]
	public void Pointing_at_a_billboard_shows_its_caption_and_a_click_opens_its_link () {
		using (Harness h = new Harness()) {
			Assert.All(Renderers(), r => Assert.Equal(64, ((Texture2D)r.material.mainTexture).width));
			h.LoadGame();
			Advert ad = Harness.Find<AdvertsController>().ads[1];
			for (int i = 0; i < 2; i++) {
				Vector3 p = Camera.main.WorldToScreenPoint(ad.transform.position);
				// Input.mousePosition counts y from the bottom and WorldToScreenPoint does too, so
				// flipping y here implies Engine.Move and Engine.Click take y from the top.
				Engine.Move(p.x, Screen.height - p.y);
				h.Run(0.1f);
			}
			Assert.Single(h.Shown("Box(AdvertBox)"), c => c.EndsWith("\"Herons season tickets on sale now\""));
			Engine.Click(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			h.Run(0.1f);
			Assert.Contains("OpenURL: https://example.com/tickets", h.Output.ToString());
		}
	}

	[Fact]
	public void A_missing_picture_leaves_that_billboards_texture () {
		using (Harness h = new Harness(prepare: root => File.Delete(Path.Combine(root, "Billboards/2.jpg")))) {
			// Pictures are numbered from 1, so deleting 2.jpg affects only the second renderer.
			Assert.Equal(new[] { true, false, true }, Renderers().Select(r => r.material.mainTexture != null));
		}
	}

	[Fact]
	public void A_data_file_short_of_six_fields_leaves_the_captions () {
		using (Harness h = new Harness(prepare: root => File.WriteAllText(Path.Combine(root, "Billboards/data.txt"), "a|b|c|d|e"))) {
			Assert.All(Harness.Find<AdvertsController>().ads, ad => Assert.Equal("", ad.text));
		}
	}
}
