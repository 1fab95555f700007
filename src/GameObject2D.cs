/*
 * Wraps a Unity GameObject made in the constructor and gives it pixel-style x and y coordinates.
 * Setting either one divides the value by CameraControls.PixelsPerUnit and writes it into the
 * local position, leaving the other axes unchanged.
 */
using UnityEngine;

public class GameObject2D
{
    public GameObject gameObject;
    
    public float screenToUnits;
    float _x;
    public SpriteRenderer spriteRenderer;
    float _y;
    public float width;
    public float height;

    public float unitsToScreen = 100; 

	public GameObject2D()
	{
        gameObject = new GameObject();
	}

    public float x
    {
        get { return _x; }
        set { 
            gameObject.transform.localPosition = new Vector3(value / CameraControls.PixelsPerUnit, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
            _x = value; 
        }
    }
    public float y
    {
        get { return _y; }
        set {
            // The value is negated, so a larger y moves the object down as in screen coordinates:
            // with 100 pixels per unit, y = 200 gives local y -2.
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, - value / CameraControls.PixelsPerUnit, gameObject.transform.localPosition.z);
        _y = value; }
    }
    
}
