/*
 * Holds an editor-set waypoint array that GetPath returns as the same array, and draws it in the
 * Scene view.
 */
using UnityEngine;

public class CPath : MonoBehaviour {

	Transform		thisT;
	
	public 	Transform[]	waypoints;

	public  bool    showGizmo = true;
	public  bool    debugRender = true;
	// Use this for initialization
	void Awake () {
	}
	
	// Use this for initialization
	void Start () {
	}
	
	void OnDestroy () {
	}
	
	
	public Transform[]	GetPath()
	{
		return waypoints;
	}

	/// <summary>
	/// Draws blue lines between consecutive waypoints, skipping any pair with a missing end.
	/// </summary>
	void OnDrawGizmos()
	{
		if(showGizmo)
		{
			//base
			Gizmos.color = Color.blue;

			if(waypoints != null && waypoints.Length > 0)
			{
				for(int i=1; i<waypoints.Length; ++i) {
					if(waypoints[i-1] == null || waypoints[i] == null) {
						continue;
					}
					Gizmos.DrawLine(waypoints[i-1].position, waypoints[i].position);
				}
			}
		}
	}

}
