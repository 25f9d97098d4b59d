/*
 * Turns the object by dragging the first touch: horizontal drag turns it about its Y axis and
 * vertical drag about its X axis. Each drag is scaled by sensitivity and frame time, and negated
 * unless inverted.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Touch Look")]
public class TouchLook : MonoBehaviour
{
    public bool invertX;
    public bool invertY;
	public float sensitivityX = 5F;
	public float sensitivityY = 5F;
	private Vector3 _oldPosition = Vector3.zero;
	
	void Start ()
	{
	}
	
	void Update ()
	{
		HandleTouch();
	}
	
	private void HandleMouse()
	{
		if( Input.GetMouseButton(0) && _oldPosition != Vector3.zero )
		{
			Debug.Log("lol");
			Vector3 newDirection = Input.mousePosition - _oldPosition;
			
						
			float x = newDirection.x * sensitivityX * Time.deltaTime;
			x = invertX ? x : x * -1.0f;
			
			float y = newDirection.y * sensitivityY * Time.deltaTime;
			y = invertY ? y : y * -1.0f;
			
			transform.localEulerAngles += new Vector3( y, x, 0 );
		}
		
		if( Input.GetMouseButton(0) )
			_oldPosition = Input.mousePosition;
		else
			_oldPosition = Vector3.zero;
	}
	
	private void HandleTouch()
	{
		// Only the first touch, and only while it is moving, turns the object; stationary or
		// lifted touches leave the angles as they are.
		if( Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Moved )
		{	
			
			Vector2 newDirection = Input.touches[0].deltaPosition;
			
			
			float x = newDirection.x * sensitivityX * Time.deltaTime;
			// Example: a 10-pixel drag with sensitivity 5 at 0.02 s per frame gives 1, which
			// becomes -1 degree unless invertX is set.
			x = invertX ? x : x * -1.0f;
			
			float y = newDirection.y * sensitivityY * Time.deltaTime;
			y = invertY ? y : y * -1.0f;
			
			transform.localEulerAngles += new Vector3( y, x, 0 );
		}
	}
}
