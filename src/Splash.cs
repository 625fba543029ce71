/*
 * Shows a banner centred on screen, then switches to level 1 once that level can be loaded and
 * more than a second has passed since this level loaded.
 */
using UnityEngine;

[System.Serializable]
public class Splash : MonoBehaviour {
    public Texture2D  banner ;
    private float _x,_y;
    private float _width, _height;
    
    public void  Awake() {
        _width = banner.width;
        _height = banner.height;
        // Example: a 512-wide banner on a 1024-wide screen starts at x=256; the position is
        // computed only once, in Awake.
        _x = (Screen.width - _width) / 2;
        _y = (Screen.height - _height) / 2;
    }                
           
    public void  OnGUI() {
        GUI.DrawTexture(new Rect(_x, _y, _width, _height), banner);
    }                 
    
    public void  Update() {
        if (Application.CanStreamedLevelBeLoaded(1))
            if (Time.timeSinceLevelLoad > 1)
                Application.LoadLevel(1);
    }
}
