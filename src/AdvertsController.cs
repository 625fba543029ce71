/*
 * Coroutine run at start that loads numbered billboard images onto adRenderers, then reads
 * data.txt and splits it into alternating text and url values for each Advert.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class AdvertsController : MonoBehaviour {
	public Advert[] ads;
	public Renderer[] adRenderers;
	
	public string separatorCharacter = "|";
	
	public IEnumerator Start () {
		string url;

		for (int i = 0; i < ads.Length; i++) {
			if (Application.platform == RuntimePlatform.WindowsPlayer) {
				url = "file://" + Application.dataPath + "/../../Billboards/" + (i + 1) + ".jpg";
			} else {
				url = "file://" + Application.dataPath + "/../Billboards/" + (i + 1) + ".jpg";
			}
			WWW remoteImage = new WWW(url);
			yield return remoteImage;

			if (remoteImage.error != null) {
				// A failed image load leaves that renderer's texture unchanged.
				continue;
			}
			adRenderers[i].material.mainTexture = remoteImage.texture;
		}
		if (Application.platform == RuntimePlatform.WindowsPlayer) {
			url = "file://" + Application.dataPath + "/../../Billboards/data.txt";
		} else {
			url = "file://" + Application.dataPath + "/../Billboards/data.txt";
		}
		WWW file = new WWW(url);
		yield return file;

		if (file.error != null) {
			yield break;
		}

		// Only the first character of separatorCharacter is used.
		string[] data = file.text.Split(new char[]{ separatorCharacter[0] });
		// Needs two fields per ad, e.g. three ads need six; otherwise no captions change.
		if (data.Length < ads.Length * 2) {
			yield break;
		}
		for (int i = 0; i < ads.Length; i++) {
			ads[i].text = data[i * 2];
			ads[i].url = data[i * 2 + 1];
		}
	}
}
