using UnityEngine;

/// <summary>
/// Holds scene references for the map; no behaviour of its own.
/// </summary>
public class TileMap : MonoBehaviour {

	public GameObject PlayerPos;
	public GameObject m_treasure;
	public CPath[] m_path1;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
