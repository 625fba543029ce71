/*
 * Holds one billboard's caption text and link, filled by AdvertsController.
 */
using System;
using UnityEngine;

[Serializable]
public class Advert : MonoBehaviour {
	public string text;
	public string url;
}
