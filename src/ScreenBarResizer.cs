using UnityEngine;

// class responsible to make UI 'responsive' to aspect change
/* note: EZ gui is not very reliable when it comes to 
 * positioning sprites in isometric grid.
 */ 
public class ScreenBarResizer : MonoBehaviour 
{
	/* public vars are added on a inspector to allow expansability
	 */
	public GameObject[] _resizeElements; // gui elements to change
	public GameObject _rightAnchor;		 // anchor to use on UI's right size
	public GameObject _leftAnchor;		 // anchor to use on UI's left size
	public bool _isXAxis;				 // is this a horizontal bar?
	
	private bool _repositioned;			 // check if this was repositioned
	
	/// <summary>
	/// EZ placement is applied first so the anchors are at their screen spots before measuring.
	/// </summary>
	public void Start()
	{
		// sets ez screen placement, does not help in iso mode :(
		EZScreenPlacement[] ezs = gameObject.GetComponentsInChildren<EZScreenPlacement>();
	 	foreach(EZScreenPlacement e in ezs)
		{
			e.PositionOnScreen(); 
		}
		
		Reposition();
	}
	
	public void Update()
	{
		// this is a one use frame only script, so if already done just return
		if(_repositioned)
			return;
		
		// Repeated on the first Update because placement may not be settled during Start; after
		// that it never runs again.
		Reposition();
		_repositioned =true;
	}
	
	/* reposition method:
	 * 
	 * calculates distance between two anchors
	 * sets elements to be that big(locals the bar on center between the anchors)
	 * positions the element on center between the two sides of the bar
	 */
	private void Reposition()
	{
		float offSetDistance;
		if(_isXAxis)
		{
			offSetDistance = _rightAnchor.transform.position.x - _leftAnchor.transform.position.x;	
		}
		else
		{
			offSetDistance = _rightAnchor.transform.position.y - _leftAnchor.transform.position.y;	
		}
		
		// Anchors may sit in either order; only the distance is used.
		if(offSetDistance<0)
		{
			offSetDistance*=-1;
		}
		
		
		foreach(GameObject go in _resizeElements)
		{
			SpriteRoot root = go.GetComponent<SpriteRoot>();
		 	Vector3 newPosition = go.transform.position;
			if(_isXAxis)
			{
				// Element is stretched to span the anchors and centred between them; the other
				// axis keeps its size.
				root.SetSize(offSetDistance,root.height);
				newPosition.x=(_rightAnchor.transform.position.x+ _leftAnchor.transform.position.x)/2;
			}
			else
			{
				root.SetSize(root.width,offSetDistance);
				newPosition.y=(_rightAnchor.transform.position.y + _leftAnchor.transform.position.y)/2;
			}
			go.transform.position = newPosition;
		}
	}
}
