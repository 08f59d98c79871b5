/*
 * Chooses a background material by x position, both in the editor and during play. Awake stores
 * the instance in a static field for GetInstance. Each bgcondition entry covers an open x range
 * from StartX to EndX and names a material. InitializeMesh applies the first matching material to
 * the "sniperBG" object according to a camera position. SetupSupporterTerrain applies one to
 * sampleterrain according to this object's position.
 */
using UnityEngine;
using SmoothMoves;

[ExecuteInEditMode]
public class SupporterEditor : MonoBehaviour {
	
	[System.Serializable]
	public class SniperBgChange{
		public float StartX=0.0f;
		public float EndX=0.0f;
		public Material snipermaterial;
	};
	
	private static SupporterEditor instance = null;
	public MeshRenderer sampleterrain;
	public SniperBgChange[] bgcondition;
	
	private GameObject sniperobj=null;
	
	public static SupporterEditor GetInstance()
	{
		return SupporterEditor.instance;
	}
	
	void Awake()
	{
		SupporterEditor.instance=this;
	
		
	}
	void Start () {
	}
	
	public bool InitializeMesh(Vector3 support_campos)
	{


		// The scene search runs only until the object has been found once, and the result is
		// cached.
		if(sniperobj == null)
		{
			sniperobj=GameObject.Find("sniperBG");
		}


	
		for(int i=0,n=bgcondition.Length;i<n;i++)
		{		
			// Bounds are strict, so x exactly at StartX or EndX matches nothing. Entries without a
			// material are skipped and the search goes on, and the method returns true only when
			// it applies a material.
			if(support_campos.x> bgcondition[i].StartX&&support_campos.x<bgcondition[i].EndX&&bgcondition[i].snipermaterial!=null)
			{
				sniperobj.GetComponent <MeshRenderer> ().material= bgcondition[i].snipermaterial;
					
				return true;
			}
		}
		
		return false;
	}
	void SetupSupporterTerrain()
	{
		for(int i=0,n=bgcondition.Length;i<n;i++)
		{		
			// The search stops at the first range containing x, even when that entry has no
			// material, so later ranges are never tried.
			if(this.transform.position.x>bgcondition[i].StartX)
			{
				if(this.transform.position.x<bgcondition[i].EndX)
				{
					if(bgcondition[i].snipermaterial!=null)
					{
						sampleterrain.material =bgcondition[i].snipermaterial;
					}
						break;
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {

	}
}
