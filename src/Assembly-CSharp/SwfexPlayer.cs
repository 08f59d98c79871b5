/*
 * Plays frame animations from a binary asset by rebuilding one Unity mesh, with one submesh and
 * one material per draw group. RequestSwfexAsset loads each asset once and caches it in a static
 * dictionary by name. Init or Load sets up the renderer, filter and mesh, and the swfexAsset
 * setter sizes the vertex arrays and the triangle containers for that asset. Update moves a
 * fractional playhead by time and fps, applies the label loop, stop and pause rules, raises events
 * and calls DrawFrame. DrawFrame fills the vertices, sorts triangle indices into groups listed by
 * code in atlasIdList, then walks those codes again in the same order to hand out pooled
 * materials, so submesh order and material order line up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SwfexPlayer : MonoBehaviour
{
	/// <summary>
	/// Each value is cast to int and passed as maxTextureSize when an asset is requested or
	/// created.
	/// </summary>
	public enum TextureSize : int { Size_64 = 64, Size_512 = 512, Size_1024 = 1024, Size_2048 = 2048, };
	public const bool IS_SWFEX_USING_GPU = false;

	public TextureSize textureSize = TextureSize.Size_2048;
	public string swfexName = string.Empty;
	/// <summary>
	/// 1-based fractional playhead. Update adds deltaTime * fps, and the integer part is the frame
	/// drawn; at 30 fps a 0.05 s tick adds 1.5.
	/// </summary>
	public float currentFrameF = 1.0f;
	public bool playing = true;
	public float fps = 30.0f;
	/// <summary>
	/// DrawFrame treats any value below 0.1 as 1.
	/// </summary>
	public float ScaleFactor = 1.25f;
	/// <summary>
	/// Sent to every main material as _IgnoreLighting; SetIgnoreLighting writes 1 or 0.
	/// </summary>
	public float IgnoreLighting = 0.0f;
	/// <summary>
	/// Multiplied color, sent as _Color. DrawFrame reads it while grouping triangles, so a change
	/// shows on the next draw.
	/// </summary>
	public Color colorTransform = Color.white;
	public Color colorAdditive = Color.clear;
	public List<SwfexLabel> labelList;
	public SwfexLabel currentLabelS;

	/// <summary>
	/// Flags that Update reads at the end of a label: loopLabel wraps back to frameStart, stopLabel
	/// pins the playhead at frameEnd, and pauseLabel keeps that pin from ending playback.
	/// </summary>
	public bool loopLabel = true;
	public bool stopLabel = false;
	public bool pauseLabel = false;
	/// <summary>
	/// Set on the first tick that reaches frameEnd, so the end event fires once before the loop or
	/// stop branch runs on a later tick. It also mutes the frame-enter event.
	/// </summary>
	public bool endLabel = false;
	/// <summary>
	/// In the editor, while the object is selected, OnDrawGizmosSelected jumps to this label and
	/// then clears it.
	/// </summary>
	public string changeTestLabel = string.Empty;

	/// <summary>
	/// Both copied from the drawn frame's counts in DrawFrame.
	/// </summary>
	public int vertexCurrent = 0;
	public int materialCurrent = 0;
	public Mesh mMesh;
	public SwfexFrame frame;
	/// <summary>
	/// Copy of the mesh normals, taken at the end of each DrawFrame.
	/// </summary>
	public Vector3[] normals;

	protected SwfexAsset mAsset;
	protected Renderer mRenderer;
	protected MeshFilter mFilter;
	/// <summary>
	/// Working arrays of length vertexMax, allocated in the swfexAsset setter. DrawFrame writes
	/// into them and assigns them to the mesh every draw.
	/// </summary>
	protected Vector3[] activeV3s;
	protected Vector2[] activeUvs;
	protected Color32[] activeColors;
	/// <summary>
	/// Per-vertex additive data, stored in the mesh's tangent channel.
	/// </summary>
	protected Vector4[] activeColorsAdd;
	protected Vector3[] activeNormals;

	protected int[] activeMasks;

	protected Color colorMul;
	protected Color colorAdd;
	protected Vector3[] v3s;
	protected Vector3 v3;
	protected Vector2 uv;

	protected SwfexShape shape;
	protected SwfexElement element;

	protected float defaultFps;

	/// <summary>
	/// One triangle index list per mask or end-quad submesh, kept in the order they are built.
	/// </summary>
	private List<List<int>> tempTriMask;
	private List<List<int>> tempTriEnd;
	/// <summary>
	/// Indexed [container][cluster]. The container counter advances at each mask begin or mask
	/// disable, and cluster is the atlas cluster index.
	/// </summary>
	private List<int>[][] tempTri;
	private List<Color>[][] colorMulList;
	private List<Color>[][] colorAddList;
	private List<int>[][] mainmaskList;

	/// <summary>
	/// One list of submesh codes per container: -2 is a full-stage end quad, -1 a mask shape, 0..99
	/// a cluster, and above 99 a repeated run of a cluster that already has a group in that
	/// container.
	/// </summary>
	private List<List<int>> atlasIdList;
	private List<Material> activeRenderMaterials;

	/// <summary>
	/// Triangles, mask level and colors for each repeated-cluster run, in the order the above-99
	/// codes appear.
	/// </summary>
	private List<List<int>> layerTri;
	private List<int> layerMask;
	private List<Color> layerColorMul;
	private List<Color> layerColorAdd;
	/// <summary>
	/// Material pools for main, mask and end submeshes. They are released at the start of every
	/// DrawFrame and handed out again in code order.
	/// </summary>
	private SwfexMaterialPool materialMainPool;
	private SwfexMaterialPool materialMaskPool;
	private SwfexMaterialPool materialEndPool;
	/// <summary>
	/// _MaskLevel values for the -1 and -2 submeshes, consumed in the order they were added.
	/// </summary>
	private List<int> maskList;
	private List<int> endmaskList;

	/// <summary>
	/// Static cache shared by every player, so players that ask for the same name get the same
	/// asset instance.
	/// </summary>
	public static Dictionary<string, SwfexAsset> gSwfexAssetDict = null;
	public delegate void OnFrameEnterDelegate (string label, int frame);
	public delegate void OnLabelEndDelegate (string label, int frame);
	public event OnFrameEnterDelegate OnFrameEnterEvent;
	public event OnLabelEndDelegate OnLabelEndEvent;

	/// <summary>
	/// Creates the cache on first use and returns null for a null name. A cached name returns the
	/// stored asset, ignoring maxTextureSize. On a miss, only an asset whose LoadBinary succeeds is
	/// cached, so a failed name is tried again on the next call.
	/// </summary>
	public static SwfexAsset RequestSwfexAsset (string _SwfexName, int maxTextureSize)
	{
		if (gSwfexAssetDict == null) {
			gSwfexAssetDict = new Dictionary<string, SwfexAsset> ();
		}

		if (_SwfexName == null) {
			return null;
		}

		if (gSwfexAssetDict.ContainsKey (_SwfexName)) {
			SwfexAsset swfexAsset = gSwfexAssetDict [_SwfexName];
			return swfexAsset;
		} else {
			SwfexAsset swfexAsset = new SwfexAsset (maxTextureSize);
			if (swfexAsset.LoadBinary (_SwfexName)) {
				gSwfexAssetDict.Add (_SwfexName, swfexAsset);
				return swfexAsset;
			}
		}

		return null;
	}

	/// <summary>
	/// Clears, then nulls, all triangle and layer containers, so the next
	/// UpdateTriangleContainerList allocates them fresh for the current asset's cluster count.
	/// </summary>
	private void ClearTriangleContainerList ()
	{
		if (tempTri != null) {
		
			// Uses the allocated length rather than atlasTotal, because the asset may already have
			// been swapped for one with a different cluster count.
			int size = tempTri [0].Length;
			for (int i = 0; i < size; i++) {
				if (tempTri [0] [i] != null) {
					tempTri [0] [i].Clear ();
				}

				if (tempTri [1] [i] != null) {
					tempTri [1] [i].Clear ();
				}

				if (tempTri [2] [i] != null) {
					tempTri [2] [i].Clear ();
				}

				if (colorMulList [0] [i] != null) {
					colorMulList [0] [i].Clear ();
				}

				if (colorMulList [1] [i] != null) {
					colorMulList [1] [i].Clear ();
				}

				if (colorMulList [2] [i] != null) {
					colorMulList [2] [i].Clear ();
				}

				if (colorAddList [0] [i] != null) {
					colorAddList [0] [i].Clear ();
				}

				if (colorAddList [1] [i] != null) {
					colorAddList [1] [i].Clear ();
				}

				if (colorAddList [2] [i] != null) {
					colorAddList [2] [i].Clear ();
				}

				if (mainmaskList [0] [i] != null) {
					mainmaskList [0] [i].Clear ();
				}

				if (mainmaskList [1] [i] != null) {
					mainmaskList [1] [i].Clear ();
				}

				if (mainmaskList [2] [i] != null) {
					mainmaskList [2] [i].Clear ();
				}

			}
		}

		tempTri = null;
		colorMulList = null;
		colorAddList = null;
		mainmaskList = null;

		if (layerTri != null) {
			foreach (List<int> list in layerTri) {
				list.Clear ();
			}
			layerTri.Clear ();
		}

		if (layerMask != null) {
			layerMask.Clear ();
		}

		if (layerColorMul != null) {
			layerColorMul.Clear ();
		}

		if (layerColorAdd != null) {
			layerColorAdd.Clear ();
		}

		layerTri = null;
		layerMask = null;
		layerColorMul = null;
		layerColorAdd = null;
	}

	/// <summary>
	/// Makes sure every container exists and is empty for indices below atlasTotal. The setter
	/// clears first, so in practice the allocating branch runs and builds 3 by atlasTotal arrays of
	/// lists.
	/// </summary>
	private void UpdateTriangleContainerList ()
	{
		if (tempTri != null) {
		
			for (int i = 0; i < atlasTotal; i++) {

				if (tempTri [0] [i] != null) {
					tempTri [0] [i].Clear ();
				} else {
					tempTri [0] [i] = new List<int> ();
				}

				if (tempTri [1] [i] != null) {
					tempTri [1] [i].Clear ();
				} else {
					tempTri [1] [i] = new List<int> ();
				}

				if (tempTri [2] [i] != null) {
					tempTri [2] [i].Clear ();
				} else {
					tempTri [2] [i] = new List<int> ();
				}

				if (colorMulList [0] [i] == null) {
					colorMulList [0] [i] = new List<Color> ();
				} else {
					colorMulList [0] [i].Clear ();
				}

				if (colorMulList [1] [i] == null) {
					colorMulList [1] [i] = new List<Color> ();
				} else {
					colorMulList [1] [i].Clear ();
				}

				if (colorMulList [2] [i] == null) {
					colorMulList [2] [i] = new List<Color> ();
				} else {
					colorMulList [2] [i].Clear ();
				}

				if (colorAddList [0] [i] == null) {
					colorAddList [0] [i] = new List<Color> ();
				} else {
					colorAddList [0] [i].Clear ();
				}

				if (colorAddList [1] [i] == null) {
					colorAddList [1] [i] = new List<Color> ();
				} else {
					colorAddList [1] [i].Clear ();
				}

				if (colorAddList [2] [i] == null) {
					colorAddList [2] [i] = new List<Color> ();
				} else {
					colorAddList [2] [i].Clear ();
				}

				if (mainmaskList [0] [i] == null) {
					mainmaskList [0] [i] = new List<int> ();
				} else {
					mainmaskList [0] [i].Clear ();
				}

				if (mainmaskList [1] [i] == null) {
					mainmaskList [1] [i] = new List<int> ();
				} else {
					mainmaskList [1] [i].Clear ();
				}

				if (mainmaskList [2] [i] == null) {
					mainmaskList [2] [i] = new List<int> ();
				} else {
					mainmaskList [2] [i].Clear ();
				}
			}

			if (layerTri == null) {
				layerTri = new List<List<int>> ();
			} else {
				layerTri.Clear ();
			}

			if (layerMask == null) {
				layerMask = new List<int> ();
			} else {
				layerMask.Clear ();
			}

			if (layerColorMul == null) {
				layerColorMul = new List<Color> ();
			} else {
				layerColorMul.Clear ();
			}

			if (layerColorAdd == null) {
				layerColorAdd = new List<Color> ();
			} else {
				layerColorAdd.Clear ();
			}
			
			
		} else {
			
			tempTri = new List<int>[3][];
			colorMulList = new List<Color>[3][];
			colorAddList = new List<Color>[3][];
			mainmaskList = new List<int>[3][];

			tempTri [0] = new List<int>[atlasTotal];
			tempTri [1] = new List<int>[atlasTotal];
			tempTri [2] = new List<int>[atlasTotal];

			colorMulList [0] = new List<Color>[atlasTotal];
			colorMulList [1] = new List<Color>[atlasTotal];
			colorMulList [2] = new List<Color>[atlasTotal];

			colorAddList [0] = new List<Color>[atlasTotal];
			colorAddList [1] = new List<Color>[atlasTotal];
			colorAddList [2] = new List<Color>[atlasTotal];

			mainmaskList [0] = new List<int>[atlasTotal];
			mainmaskList [1] = new List<int>[atlasTotal];
			mainmaskList [2] = new List<int>[atlasTotal];

			for (int i = 0; i < atlasTotal; i++) {

				tempTri [0] [i] = new List<int> ();
				tempTri [1] [i] = new List<int> ();
				tempTri [2] [i] = new List<int> ();

				colorMulList [0] [i] = new List<Color> ();
				colorMulList [1] [i] = new List<Color> ();
				colorMulList [2] [i] = new List<Color> ();

				colorAddList [0] [i] = new List<Color> ();
				colorAddList [1] [i] = new List<Color> ();
				colorAddList [2] [i] = new List<Color> ();
				
				mainmaskList [0] [i] = new List<int> ();
				mainmaskList [1] [i] = new List<int> ();
				mainmaskList [2] [i] = new List<int> ();
			}
			
			layerTri = new List<List<int>> ();
			layerMask = new List<int> ();
			layerColorMul = new List<Color> ();
			layerColorAdd = new List<Color> ();

		}

	}


	// public
	public SwfexAsset swfexAsset {
		get { return mAsset; }
		// Assigning an asset reloads the labels, rebuilds the containers and resets the mesh to
		// placeholder data sized to the asset. Null clears the name and labels instead.
		set {
			mAsset = value;
			if (mAsset != null) {
				swfexName = mAsset.swfexName;
				labelList = mAsset.labelList;
				ClearTriangleContainerList ();
				UpdateTriangleContainerList ();

				activeV3s = new Vector3 [vertexMax];
				activeUvs = new Vector2 [vertexMax];
				activeColors = new Color32[vertexMax];
				activeColorsAdd = new Vector4[vertexMax];
				activeNormals = new Vector3 [vertexMax];
					        
				// Half the scaled stage size, with height negated, so the mesh extends toward
				// negative y.
				float swf_width_half = mAsset.defaultWidth * mAsset.buildScale / 2.0f;
				float swf_height_half = -mAsset.defaultHeight * mAsset.buildScale / 2.0f;
				for (int i = 0; i < vertexMax; i++) {
					activeUvs [i] = new Vector2 ();
					// Every unused vertex is parked at the stage center, and vertices 0 and 1 span
					// (0,0) to (width,-height). For defaultWidth 200 at buildScale 1, vertices are
					// parked at x 100 and vertex 1 sits at x 200.
					activeV3s [i].Set (swf_width_half, swf_height_half, 0.0f);
					activeColors [i] = new Color32 ();
					activeColorsAdd [i] = new Vector4 ();
					// Every normal faces -Z.
					activeNormals [i] = new Vector3 (0.0f, 0.0f, -1.0f);
				}

				activeV3s [0].Set (0, 0, 0);
				activeV3s [1].Set (swf_width_half * 2.0f, swf_height_half * 2.0f, 0);

				mMesh.vertices = activeV3s;
				mMesh.uv = activeUvs;
				mMesh.colors32 = activeColors;
				mMesh.tangents = activeColorsAdd;
				mMesh.normals = activeNormals;
			} else {
				labelList = null;
				swfexName = string.Empty;
			}

			// Marks the component as changed for the editor.
			Util.SetDirty (this);
		}
	}

	public int currentFrame {
		// Truncates the playhead, so 3.9 reads as 3. Setting a value drops the fractional part.
		get { return (int)currentFrameF; }
		set { currentFrameF = value; }
	}

	public string currentLabel {
		get { return currentLabelS.label; }
		// Stores FindLabel's result, which is null when no label has that name.
		set { currentLabelS = FindLabel (value); }
	}

	public float buildScale {
		get { return mAsset.buildScale; }
	}

	public int materialMax {
		get { return mAsset.materialMax; }
	}

	public int vertexMax {
		get { return mAsset.vertexMax; }
	}

	public int frameTotal {
		get { return mAsset.frameTotal; }
	}

	/// <summary>
	/// Number of atlas clusters; it sizes the second dimension of the per-cluster containers.
	/// </summary>
	public int atlasTotal {
		get { return mAsset.clusterCount; }
	}

	/// <summary>
	/// Picks the label the frame falls in and keeps the current one when none is found. Returns
	/// true in every case.
	/// </summary>
	protected bool setFrameAndDraw (int newFrame)
	{
		SwfexLabel label = FindLabel (newFrame);
		if (label != null) {
			currentLabelS = label;
		}
		currentFrame = newFrame;
		DrawFrame (currentFrame);

		return true;
	}

	/// <summary>
	/// Jumps to the label's frameStart and draws it. An unknown name changes nothing and returns
	/// false.
	/// </summary>
	protected bool setLabelAndDraw (string labelname)
	{
		SwfexLabel item = FindLabel (labelname);
		if (item != null) {
			currentLabelS = item;
			currentFrame = item.frameStart;
			DrawFrame (currentFrame);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the first label whose name matches, or null when the list is missing or has no
	/// match.
	/// </summary>
	public SwfexLabel FindLabel (string label)
	{
		if (labelList != null) {
			for (int i = 0; i < labelList.Count; i++) {
				if (labelList [i].label == label) {
					return labelList [i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the last label in list order whose frameStart is not after frameI. With starts 1, 10
	/// and 25, frame 12 gives the label at 10; a frame before every start gives null.
	/// </summary>
	public SwfexLabel FindLabel (int frameI)
	{
		SwfexLabel item = null;
		for (int i = 0; i < labelList.Count; i++) {
			if (labelList [i].frameStart <= frameI) {
				item = labelList [i];
			}
		}
		return item;
	}

	/// <summary>
	/// The four listener methods ignore null delegates.
	/// </summary>
	public void AddOnFrameEnterListener (OnFrameEnterDelegate listener)
	{
		if (listener != null) {
			this.OnFrameEnterEvent += listener;
		}
	}

	public void RemoveOnFrameEnterListener (OnFrameEnterDelegate listener)
	{
		if (listener != null) {
			this.OnFrameEnterEvent -= listener;
		}
	}

	public void AddOnLabelEndListener (OnLabelEndDelegate listener)
	{
		if (listener != null) {
			this.OnLabelEndEvent += listener;
		}
	}

	public void RemoveOnLabelEndListener (OnLabelEndDelegate listener)
	{
		if (listener != null) {
			this.OnLabelEndEvent -= listener;
		}
	}

	/// <summary>
	/// Lets outside code raise the label-end event with its own label and frame.
	/// </summary>
	public void OnLabelEndCallback (string label, int frame)
	{
		if (OnLabelEndEvent != null) {
			OnLabelEndEvent (label, frame);
		}
	}


	/// <summary>
	/// Runs only while the object is selected in the editor. It acts only when the test label
	/// exists.
	/// </summary>
	private void OnDrawGizmosSelected ()
	{
		if (changeTestLabel != string.Empty && FindLabel (changeTestLabel) != null) {
			gotoAndPlay (changeTestLabel);
			changeTestLabel = string.Empty;
		}
	}

	/// <summary>
	/// Gets or adds a MeshRenderer and MeshFilter, picks the mesh, creates empty working lists and
	/// requests the asset named by swfexName.
	/// </summary>
	public void Init (bool reload = false)
	{

		if (!mRenderer) {
			mRenderer = gameObject.GetComponent ("MeshRenderer") as MeshRenderer;
			if (!mRenderer) {
				mRenderer = gameObject.AddComponent<MeshRenderer>();
			}
		}

		if (!mFilter) {
			mFilter = gameObject.GetComponent ("MeshFilter") as MeshFilter;
			if (!mFilter) {
				mFilter = gameObject.AddComponent<MeshFilter>();
			}
		}

		// In the editor the shared mesh is used, because MeshFilter.mesh makes a per-object copy.
		if (Application.isEditor) {
			if (!mFilter.sharedMesh) {
				mFilter.sharedMesh = new Mesh ();
			}
			mMesh = mFilter.sharedMesh ;
		} else {
			if (!mFilter.mesh) {
				mFilter.mesh = new Mesh ();
			}
			mMesh = mFilter.mesh ;		
		}

		if (labelList == null) {
			labelList = new List<SwfexLabel>();
		}

		// Placeholder asset. The line after it replaces this with RequestSwfexAsset's result,
		// which may be null.
		if (mAsset == null) {
			mAsset = new SwfexAsset ((int)textureSize);
		}

		if (maskList == null) {
			maskList = new List<int> ();
		}

		if (endmaskList == null) {
			endmaskList = new List<int> ();
		}

		if (tempTriMask == null) {
			tempTriMask = new List<List<int>> ();
		}

		if (tempTriEnd == null) {
			tempTriEnd = new List<List<int>> ();
		}

		if (atlasIdList == null) {
			atlasIdList = new List<List<int>> ();
		}

		if (activeRenderMaterials == null) {
			activeRenderMaterials = new List<Material> ();
		}

		mMesh.Clear ();

		// On a failed load the setter sets labelList to null; Awake checks for that before
		// drawing.
		swfexAsset = RequestSwfexAsset (swfexName, (int)textureSize);

		// Saved so Resume can restore the rate after Pause sets fps to 0.
		defaultFps = fps;
	}

	// MonoBehaviors
	public void Awake ()
	{
		// The pools must exist before the first DrawFrame, which takes materials from them.
		materialMainPool = new SwfexMaterialPool (Resources.Load ("Swfex/SwfexMatCPU", typeof(Material)) as Material);
		materialMaskPool = new SwfexMaterialPool (Resources.Load ("Swfex/SwfexMatMask", typeof(Material)) as Material);
		materialEndPool = new SwfexMaterialPool (Resources.Load ("Swfex/SwfexMatEnd", typeof(Material)) as Material);

		
		colorMul = new Color ();
		colorAdd = new Color ();

		Init (false);
		// Draws the stored frame only when the asset load left a label list in place.
		if (labelList != null) {
			setFrameAndDraw (currentFrame);
		}
	}

	private void OnDestroy ()
	{
		CleanUp ();
	}

	/// <summary>
	/// Empties the pools and containers, destroys the materials handed out for the last draw and
	/// destroys the mesh. DestroyImmediate also works in edit mode.
	/// </summary>
	private void CleanUp ()
	{
		if (materialMainPool != null) {
			materialMainPool.CleanUp ();
		}
		if (materialMaskPool != null) {
			materialMaskPool.CleanUp ();
		}
		if (materialEndPool != null) {
			materialEndPool.CleanUp ();
		}

		ClearTriangleContainerList ();

		if (activeRenderMaterials != null) {
			for (int i = 0; i < activeRenderMaterials.Count; i++) {
				UnityEngine.Object.DestroyImmediate (activeRenderMaterials [i]);
			}
			activeRenderMaterials.Clear ();
		}

		if (atlasIdList != null) {
			foreach (List<int> tempList in atlasIdList) {
				tempList.Clear ();
			}
			atlasIdList.Clear ();
		}

		if (tempTriMask != null) {
			foreach (List<int> tempList in tempTriMask) {
				tempList.Clear ();
			}
			tempTriMask.Clear ();
		}

		if (tempTriEnd != null) {
			foreach (List<int> tempList in tempTriEnd) {
				tempList.Clear ();
			}
			tempTriEnd.Clear ();
		}

		activeRenderMaterials = null;
		tempTriEnd = null;
		tempTriMask = null;
		atlasIdList = null;
		layerTri = null;

		if (mMesh) {
			UnityEngine.Object.DestroyImmediate (mMesh);
		}
	}

	/// <summary>
	/// Loads by name and starts at the first label's frameStart, or at frame 1 when there are no
	/// labels. Returns without drawing if the load fails.
	/// </summary>
	public void Load (string _swfexName)
	{
		swfexName = _swfexName;
		Init (true);

		if (swfexAsset == null) {
			return;
		}

		if (labelList.Count > 0) {
			currentLabelS = labelList [0];
			currentFrameF = currentLabelS.frameStart;
		} else {
			currentFrameF = 1.0f;
		}

		DrawFrame (currentFrame);
	}

	/// <summary>
	/// Holds the last focus status. Update skips one tick whenever it is true, then resets it.
	/// </summary>
	private bool lostfocus = false;

	void OnApplicationFocus (bool focusStatus)
	{
		lostfocus = focusStatus;
	}

	/// <summary>
	/// When true, the playhead keeps moving on unscaled time while Time.timeScale is 0.
	/// </summary>
	public bool overridepause = false;

	/// <summary>
	/// Last integer frame Update saw, used to raise the frame-enter event once per frame change.
	/// </summary>
	protected int previousFrame;

	private void Update ()
	{
		if (mAsset == null) {
			return;
		}

		if (lostfocus) {
			lostfocus = false;
			return;
		}

		// An empty asset or a stopped player does no time, label or draw work.
		if (!playing || frameTotal < 1) {
			return;
		}

		if (Time.timeScale == 0.0f) {
			if (overridepause) {
				currentFrameF += Time.unscaledDeltaTime * fps;
			} 
		} else {
			currentFrameF += Time.deltaTime * fps;
		}

		// Label rules run before the clamp to the frame range below.
		if (currentLabelS != null) {
			if (currentFrame >= currentLabelS.frameEnd) {

				// First tick at or past frameEnd: pull a frame past the end back to frameEnd and
				// report animationFrameEnd. For a label spanning 10 to 20, 19.8 stepping to 20.3
				// stays at 20.3 and fires the event.
				if (!endLabel) {
					endLabel = true;

					if (currentFrame > currentLabelS.frameEnd) {
						currentFrameF = currentLabelS.frameEnd;
					}

					if (OnLabelEndEvent != null) {
						OnLabelEndEvent (currentLabel, currentLabelS.animationFrameEnd);
					}
				} else if (stopLabel) {
					currentFrameF = currentLabelS.frameEnd;
					playing = pauseLabel ? true : false;
					stopLabel = pauseLabel ? true : false;
				} else if (loopLabel) {
					float localframe = currentFrameF - currentLabelS.frameEnd;

					currentFrameF = currentLabelS.frameStart + localframe;
					if(currentFrame >= currentLabelS.frameEnd) {
						currentFrameF = currentLabelS.frameStart;
					}
					endLabel = false;
				} else {
					if (!pauseLabel) {
						if(currentFrame > (frameTotal-1)){
							currentFrameF = 1.0f;
						}

						endLabel = false;
					}

					currentLabelS = FindLabel (currentFrame);

				}
			} else {

				// Inside the label span, or before its start.
				endLabel = false;

				// A frame before the label start, such as after a wrap to 1, is pulled back for
				// stop or loop; stop also reports animationFrameStart and marks the end. Otherwise
				// the label follows the frame.
				if (currentFrame < currentLabelS.frameStart) {
					if (stopLabel || loopLabel) {
						currentFrame = currentLabelS.frameStart;
						if (stopLabel && OnLabelEndEvent != null) {
							OnLabelEndEvent.Invoke (currentLabel, currentLabelS.animationFrameStart);
						}
						endLabel = stopLabel;
					} else {
						currentLabelS = FindLabel (currentFrame);
					}
				}
				
			}
		}

		// A value up to frameTotal + 1 is kept (DrawFrame clamps the drawn frame); above that it
		// drops to frameTotal. With 50 frames, 51.5 stays and 52 becomes 50.
		if (currentFrameF > (frameTotal + 1)) {
			currentFrameF = frameTotal;
		}
		if (currentFrameF < 1.0f) {
			currentFrameF = 1.0f;
		}

		if(previousFrame != currentFrame){

			// The reported frame is relative to the label start: frame 12 in a label starting at
			// 10 gives 2.
			if(!endLabel && OnFrameEnterEvent != null && currentLabelS != null){
				OnFrameEnterEvent.Invoke(currentLabel, currentFrame-currentLabelS.frameStart);
			}

			previousFrame = currentFrame;
			DrawFrame (currentFrame);
		}else{
			DrawFrame (currentFrame);
		}

	}

	public void DrawFrame (int frameI)
	{

		if (mAsset == null) {
			return;
		}
		// Clamps to 1..frameTotal, then converts to a 0-based index into frameList.
		if (frameI < 1) {
			frameI = 1;
		}
		if (frameI > frameTotal) {
			frameI = frameTotal;
		}

		frameI--;
		int vertex_counter = 0; // 描画しようとしているvertex数
		SubTexture item;
		int cur_body_count = 0;
		int previous_body_count = 0;
		float scalefactor;
		// Stage size after scaling; the negated height makes y grow downward.
		scalefactor = ScaleFactor < 0.1f ? 1.0f : ScaleFactor;
		float swf_width = mAsset.defaultWidth * mAsset.buildScale * scalefactor;
		float swf_height = -mAsset.defaultHeight * mAsset.buildScale * scalefactor;
		int mask_count = 0;
		bool inMask = false;
		frame = mAsset.frameList [frameI];
		materialCurrent = frame.materialCount;
		vertexCurrent = frame.vertexCount;

		// Code base for repeated cluster runs. The first repeat in the frame is 100 + cluster and
		// the next is 200 + cluster. The material pass subtracts the same running base, so 103 and
		// 203 both decode to cluster 3. Cluster indices must stay below 100 for the above-99 test
		// to work.
		int MULTIPLIER = 100;
		// Cluster of the latest run, so consecutive elements from one cluster keep filling the
		// same group.
		int multipleIndex = -1;
		// Counts the submeshes declared, which becomes subMeshCount.
		int atlasCounter = 0;
		int triContainerCounter = 0;

		int[] temp_ind;
		List<int> item1;
		List<int> item2 = null;
		List<int> layerItem = null;

		// True while triangles go to a repeated-cluster layer instead of the per-cluster list.
		bool multiFlag = false;


		if (tempTri != null) {
			int length = atlasTotal;
			for (int i = 0; i < length; i++) {
				if (tempTri [0] [i] != null) {
					tempTri [0] [i].Clear ();
				}

				if (tempTri [1] [i] != null) {
					tempTri [1] [i].Clear ();
				}

				if (tempTri [2] [i] != null) {
					tempTri [2] [i].Clear ();
				}

				if (colorMulList [0] [i] != null) {
					colorMulList [0] [i].Clear ();
				}

				if (colorMulList [1] [i] != null) {
					colorMulList [1] [i].Clear ();
				}

				if (colorMulList [2] [i] != null) {
					colorMulList [2] [i].Clear ();
				}

				if (colorAddList [0] [i] != null) {
					colorAddList [0] [i].Clear ();
				}

				if (colorAddList [1] [i] != null) {
					colorAddList [1] [i].Clear ();
				}

				if (colorAddList [2] [i] != null) {
					colorAddList [2] [i].Clear ();
				}

				if (mainmaskList [0] [i] != null) {
					mainmaskList [0] [i].Clear ();
				}

				if (mainmaskList [1] [i] != null) {
					mainmaskList [1] [i].Clear ();
				}

				if (mainmaskList [2] [i] != null) {
					mainmaskList [2] [i].Clear ();
				}

			}
		}

		// Returns last frame's materials to their pools for reuse. The pooled material objects
		// themselves are kept, not destroyed.
		if (materialMainPool != null) {
			materialMainPool.ReleaseObjects ();
		}
		if (materialMaskPool != null) {
			materialMaskPool.ReleaseObjects ();
		}
		if (materialEndPool != null) {
			materialEndPool.ReleaseObjects ();
		}

		activeRenderMaterials.Clear ();

		if (atlasIdList != null) {

			foreach (List<int> tempList in atlasIdList) {
				tempList.Clear ();
			}
			atlasIdList.Clear ();
		}

		if (tempTriMask != null) {
			foreach (List<int> tempList in tempTriMask) {
				tempList.Clear ();
			}
			tempTriMask.Clear ();
			maskList.Clear ();
		}

		if (tempTriEnd != null) {
			foreach (List<int> tempList in tempTriEnd) {
				tempList.Clear ();
			}
			tempTriEnd.Clear ();
			endmaskList.Clear ();
		}

		if (layerTri != null) {
			foreach (List<int> tempList in layerTri) {
				tempList.Clear ();
			}
			layerTri.Clear ();
		}

		layerMask.Clear ();
		layerColorMul.Clear ();
		layerColorAdd.Clear ();

		// The first submesh is always a full-stage quad drawn with the end material at mask level
		// 1. StripToIndex turns the four strip corners into triangle indices.
		activeV3s [vertex_counter].Set (-swf_width / 2.0f, swf_height / 2.0f, 0);
		vertex_counter++;
		activeV3s [vertex_counter].Set (-swf_width / 2.0f, -swf_height / 2.0f, 0);
		vertex_counter++;
		activeV3s [vertex_counter].Set (swf_width / 2.0f, swf_height / 2.0f, 0);
		vertex_counter++;
		activeV3s [vertex_counter].Set (swf_width / 2.0f, -swf_height / 2.0f, 0);
		vertex_counter++;
		item2 = new List<int> ();
		temp_ind = Util.StripToIndex (vertex_counter - 4, 4, false);
		for (int i = 0, n = temp_ind.Length; i < n; i++) {
			item2.Add (temp_ind [i]);
		}
		tempTriEnd.Add (item2);

		// Code list for the current container. It opens with -2, which refers to that quad.
		item1 = new List<int> ();
		item1.Add (-2);
		endmaskList.Add (1);
		atlasCounter++;

		int shapeLength = frame.shapeList.Count;
		for (int i = 0; i < shapeLength; i++) {
			shape = frame.shapeList [i];

			// Ending mask submission sends the following elements to the normal groups.
			if (shape.isEndSubmitMask) {
				inMask = false;
			}

			// Disabling a mask adds another full-stage quad at the current level and lowers the
			// level. It then closes the container and opens a new one that starts with -2 for that
			// quad.
			if (shape.isDisableMask) {
				activeV3s [vertex_counter].Set (-swf_width / 2.0f, swf_height / 2.0f, 0);
				vertex_counter++;
				activeV3s [vertex_counter].Set (-swf_width / 2.0f, -swf_height / 2.0f, 0);
				vertex_counter++;
				activeV3s [vertex_counter].Set (swf_width / 2.0f, swf_height / 2.0f, 0);
				vertex_counter++;
				activeV3s [vertex_counter].Set (swf_width / 2.0f, -swf_height / 2.0f, 0);
				vertex_counter++;
				item2 = new List<int> ();
				temp_ind = Util.StripToIndex (vertex_counter - 4, 4, false);
				for (int j = 0, n = temp_ind.Length; j < n; j++) {
					item2.Add (temp_ind [j]);
				}
				tempTriEnd.Add (item2);
				endmaskList.Add (mask_count);
				atlasCounter++;

				inMask = false;
				mask_count--;

				triContainerCounter++;
				atlasIdList.Add (item1);
				item1 = new List<int> ();
				item1.Add (-2);
			}
			
			// Beginning a mask raises the level, closes the current container and opens an empty
			// one. Later elements each become -1 mask submeshes.
			if (shape.isBeginSubmitMask) {
				inMask = true;
				mask_count++;
				triContainerCounter++;
				atlasIdList.Add (item1);
				item1 = new List<int> ();
			}

			int elementLength = shape.elementList.Count;
			for (int j = 0; j < elementLength; j++) {
			
				element = shape.elementList [j];

				item = mAsset.cluster.getTextureData (element.textureIndex);

				previous_body_count = vertex_counter;
				// Each mask element gets its own -1 code and submesh. Its level is mask_count - 1,
				// so shapes under the first mask begin are written at level 0.
				if (inMask) {

					vertex_counter = mAsset.vertexBlock.populate (shape, element, activeV3s, activeUvs,
						vertex_counter, (mAsset.buildScale * scalefactor), mAsset.defaultWidth, mAsset.defaultHeight,
						item, activeColors, activeColorsAdd);

					item1.Add (-1);
					atlasCounter++;
					item2 = new List<int> ();
				} else {
					// Outside a mask: a cluster new to this container gets its own code. A cluster
					// already present, arriving after a different one, opens a repeated layer,
					// pushes the previous layer and starts a new one. The same cluster again adds
					// nothing. Clusters A, B, A give codes A, B, 100+A.
					if (item.clusterIndex > -1) {
						if (!item1.Contains (item.clusterIndex)) {
							atlasCounter++;
							item1.Add (item.clusterIndex);
							multipleIndex = item.clusterIndex;
							multiFlag = false;
						} else {
							if (multipleIndex != item.clusterIndex) {
								atlasCounter++;
								item1.Add (MULTIPLIER + item.clusterIndex);
								multipleIndex = item.clusterIndex;
								MULTIPLIER += 100;

								if (layerItem != null) {
									layerTri.Add (layerItem);
								}

								layerItem = new List<int> ();

								multiFlag = true;
							}
						}
					}

					vertex_counter = mAsset.vertexBlock.populate (shape, element, activeV3s, activeUvs,
						vertex_counter, (mAsset.buildScale * scalefactor), mAsset.defaultWidth, mAsset.defaultHeight,
						item, activeColors, activeColorsAdd);
				}
				
				// Element indices are offset by the first vertex slot just written, so they point
				// at this element's vertices.
				temp_ind = mAsset.vertexBlock.GetIndexArray (element.meshIndex, previous_body_count);

				int tempLength = temp_ind.Length;
				for (int k = 0; k < tempLength; k++) {
				
					if (!inMask) {

						// The current layer is not yet in layerTri, so its slot index is
						// layerTri.Count. The mask level and colors for that slot are written on
						// every index, and the last write wins.
						if (multiFlag) {
							layerItem.Add (temp_ind [k]);

							int index = layerTri.Count;

							if (layerMask.Count < index + 1) {
								layerMask.Add (mask_count);
							} else {
								layerMask [index] = mask_count;
							}

							if (layerColorMul.Count < index + 1) {
								layerColorMul.Add (colorTransform);
							} else {
								layerColorMul [index] = colorTransform;
							}

							if (layerColorAdd.Count < index + 1) {
								layerColorAdd.Add (colorAdditive);
							} else {
								layerColorAdd [index] = colorAdditive;
							}

						} else {
							// Triangles always append, but the colors and mask level are stored
							// only once per group, taken from the first element that fills it.
							if (item.clusterIndex > -1) {
								tempTri [triContainerCounter] [item.clusterIndex].Add (temp_ind [k]);
					
								if (colorMulList [triContainerCounter] [item.clusterIndex].Count == 0) {
									colorMulList [triContainerCounter] [item.clusterIndex].Add (colorTransform);
								}
						
								if (colorAddList [triContainerCounter] [item.clusterIndex].Count == 0) {
									colorAddList [triContainerCounter] [item.clusterIndex].Add (colorAdditive);
								}

								if (mainmaskList [triContainerCounter] [item.clusterIndex].Count == 0) {
									mainmaskList [triContainerCounter] [item.clusterIndex].Add (mask_count);
								}

							}
						}

					} else {
						item2.Add (temp_ind [k]);
					}
				}

				if (inMask) {
					if (item2.Count > 0) {
						tempTriMask.Add (item2);
						maskList.Add (mask_count - 1);
					}
				}
			}
		}

		// Pushes the final open layer and closes the last container so both walks see them.
		if (layerItem != null) {
			layerTri.Add (layerItem);
		}

		atlasIdList.Add (item1);

		mMesh.subMeshCount = atlasCounter;

		int maskIndex = 0;
		int mainMaskIndex = 0;
		int submeshIndex = 0;
		int endMaskIndex = 0;
		triContainerCounter = 0;

		int atlasIdListCount1 = atlasIdList.Count;
		// First walk: triangles go to submeshes in code order. Separate cursors consume layerTri,
		// tempTriMask and tempTriEnd in the order they were filled, and the outer index matches
		// the container counter used when filling tempTri.
		for (int a = 0; a < atlasIdListCount1; a++) {
			int atlasIdCount = atlasIdList [a].Count;
			if (atlasIdCount > 0) {			
				for (int b = 0; b < atlasIdCount; b++) {
					int atlasId = atlasIdList [a] [b];
					if (atlasId > 99) {
						mMesh.SetTriangles (layerTri [endMaskIndex].ToArray (), submeshIndex++);
						endMaskIndex++;
					} else if (atlasId > -1) {
						if (tempTri [a] [atlasId].Count > 0) {
							mMesh.SetTriangles (tempTri [a] [atlasId].ToArray (), submeshIndex++);
						}
					} else if (atlasId == -1) {
						mMesh.SetTriangles (tempTriMask [maskIndex].ToArray (), submeshIndex++);
						maskIndex++;
					} else if (atlasId == -2) {
						mMesh.SetTriangles (tempTriEnd [mainMaskIndex].ToArray (), submeshIndex++);
						mainMaskIndex++;
					}
				}
			
			}
		}

		// Cursors and the base are reset because the material walk must visit the codes in exactly
		// the same order.
		maskIndex = 0;
		mainMaskIndex = 0;
		endMaskIndex = 0;
		MULTIPLIER = 100;
		triContainerCounter = 0;
		
		// RenderTechniques
		int atlasIdListCount = atlasIdList.Count;
		Material tempMaterial;
		PooledObject tempPooledObject;
		int atlasIdListCountB;
		int atlasIdListCountBB;
		int compareValue;
		// Second walk: each code takes a material from the matching pool and gets its texture,
		// mask level and colors from the same lists and cursors.
		for (atlasIdListCountBB = 0; atlasIdListCountBB < atlasIdListCount; atlasIdListCountBB++) {
			atlasIdListCountB = atlasIdList [atlasIdListCountBB].Count;
			if (atlasIdListCountB > 0) {
				for (int b = 0; b < atlasIdListCountB; b++) {
					int atlasId = atlasIdList [atlasIdListCountBB] [b];
					if (atlasId > 99) {
						compareValue = atlasId - MULTIPLIER;
						MULTIPLIER += 100;							
						tempPooledObject = materialMainPool.GetObject ();	
						tempMaterial = tempPooledObject.GetMaterial ();
						tempMaterial.hideFlags = HideFlags.DontSave;
						tempMaterial.SetTexture ("_MainTex", mAsset.cluster.GetAtlasTexture (compareValue));
						tempMaterial.SetFloat ("_MaskLevel", layerMask [endMaskIndex]);
						tempMaterial.SetVector ("_Color", layerColorMul [endMaskIndex]);
						tempMaterial.SetVector ("_ColorAdd", layerColorAdd [endMaskIndex]);
						tempMaterial.SetFloat ("_IgnoreLighting", IgnoreLighting);
						activeRenderMaterials.Add (tempMaterial);						
						endMaskIndex++;
					} else if (atlasId > -1) {	
						tempPooledObject = materialMainPool.GetObject ();	
						tempMaterial = tempPooledObject.GetMaterial ();
						tempMaterial.hideFlags = HideFlags.DontSave;
						tempMaterial.SetTexture ("_MainTex", mAsset.cluster.GetAtlasTexture (atlasId));
						tempMaterial.SetFloat ("_MaskLevel", mainmaskList [atlasIdListCountBB] [atlasId] [0]);
						tempMaterial.SetVector ("_Color", colorMulList [atlasIdListCountBB] [atlasId] [0]);
						tempMaterial.SetVector ("_ColorAdd", colorAddList [atlasIdListCountBB] [atlasId] [0]);
						tempMaterial.SetFloat ("_IgnoreLighting", IgnoreLighting);
						activeRenderMaterials.Add (tempMaterial);						
					} else if (atlasId == -1) {
						tempPooledObject = materialMaskPool.GetObject ();	
						tempMaterial = tempPooledObject.GetMaterial ();
						tempMaterial.hideFlags = HideFlags.DontSave;
						tempMaterial.SetFloat ("_MaskLevel", (int)maskList [maskIndex]);
						activeRenderMaterials.Add (tempMaterial);
						maskIndex++;
					} else if (atlasId == -2) {
						tempPooledObject = materialEndPool.GetObject ();	
						tempMaterial = tempPooledObject.GetMaterial ();
						tempMaterial.hideFlags = HideFlags.DontSave;
						tempMaterial.SetFloat ("_MaskLevel", (int)endmaskList [mainMaskIndex]);
						activeRenderMaterials.Add (tempMaterial);
						mainMaskIndex++;
					}				
				}

			}
		}

		// Unity pairs renderer materials with submeshes by index.
		mRenderer.materials = activeRenderMaterials.ToArray ();

		mMesh.vertices = activeV3s;
		mMesh.uv = activeUvs;
		mMesh.colors32 = activeColors;
		mMesh.tangents = activeColorsAdd;
		mMesh.normals = activeNormals;
		// Bounds are recomputed because vertices move every draw.
		mMesh.RecalculateBounds ();

		normals = mMesh.normals;

	}

	/// <summary>
	/// Resumes play and clears stop and pause, but leaves loopLabel as it was.
	/// </summary>
	public void play ()
	{
		playing = true;
		stopLabel = false;
		pauseLabel = false;
	}

	public int getTotalFrames ()
	{
		return frameTotal;
	}

	public int getCurrentFrame ()
	{
		return currentFrame;
	}

	public int getCurrentAnimationFrame ()
	{
		// Frame offset within the current label: frame 12 in a label starting at 10 gives 2.
		return currentFrame - currentLabelS.frameStart;
	}

	public int getCurrentAnimationTotalFrame ()
	{
		// Inclusive count: a label from 10 to 20 has 11 frames.
		return currentLabelS.frameEnd - currentLabelS.frameStart + 1;
	}

	public int getAnimationTotalFrame (string label)
	{
		SwfexLabel item = FindLabel (label);
		if (item != null) {
			return item.frameEnd - item.frameStart + 1;
		} else {
			// -1 marks an unknown label.
			return -1;
		}
	}

	public float getAnimationTotalDuration (string label)
	{
		SwfexLabel item = FindLabel (label);
		// Frames divided by fps: 11 frames at 30 fps is about 0.367 s.
		return (item.frameEnd - item.frameStart + 1) / fps;
	}

	/// <summary>
	/// Seconds from animationFrameStart through frameNumber inclusive. A negative or too large
	/// frameNumber uses the end, and one at or below the start uses the start. For a start of 0,
	/// frameNumber 4 and 30 fps, the result is 5/30. Returns 0 for an unknown label or fps 0.
	/// </summary>
	public float getAnimationDuration(string label, int frameNumber = -1) {
		SwfexLabel item = FindLabel(label);
		if (item == null) {
			return 0.0f;
		}
		
		if (this.fps == 0.0f) {
			return 0.0f;
		}
		
		int frameNum = frameNumber;
		if (frameNumber < 0) {
			frameNum = item.animationFrameEnd;
		} else if (frameNumber >= item.animationFrameEnd) {
			frameNum = item.animationFrameEnd;
		} else if (frameNumber <= item.animationFrameStart) {
			frameNum = item.animationFrameStart;
		}
		
		return (frameNum - item.animationFrameStart +1) / this.fps;
	}

	/// <summary>
	/// newFrame is relative to the current label's start. The jump happens only when the target
	/// stays in that label; when no label covers the target, the playhead goes to the label start.
	/// It reports the absolute frame through the end event, and setting previousFrame keeps Update
	/// from raising a frame-enter event for the jump.
	/// </summary>
	public void gotoAndStop (int newFrame)
	{
		playing = false;
		loopLabel = false;
		stopLabel = true;
		pauseLabel = false;
		SwfexLabel currentLabel = FindLabel (currentLabelS.frameStart + newFrame);
		bool isPlayable = currentLabel == null ? true : currentLabelS == currentLabel;
		int changeFrame = currentLabel == null ? currentLabelS.frameStart : isPlayable ? currentLabelS.frameStart + newFrame : currentLabelS.frameStart;

		if (isPlayable) {
			if (OnLabelEndEvent != null) {
				OnLabelEndEvent.Invoke (this.currentLabel, changeFrame);
			}
			previousFrame = currentFrame;
			setFrameAndDraw (changeFrame);
		}
	}

	/// <summary>
	/// Same target rules as the stopping form, with no end event. Playback resumes without looping
	/// the label.
	/// </summary>
	public void gotoAndPlay (int newFrame)
	{
		playing = true;
		loopLabel = false;
		stopLabel = false;
		pauseLabel = false;
		SwfexLabel currentLabel = FindLabel (currentLabelS.frameStart + newFrame);
		bool isPlayable = currentLabel == null ? true : currentLabelS == currentLabel;
		int changeFrame = currentLabel == null ? currentLabelS.frameStart : isPlayable ? currentLabelS.frameStart + newFrame : currentLabelS.frameStart;

		if (isPlayable) {
			setFrameAndDraw (changeFrame);
		}
	}

	/// <summary>
	/// Plays from the label start and stops at frameEnd through Update's stop branch. pauseAtEnd
	/// keeps the playhead pinned there with playing still true.
	/// </summary>
	public bool gotoAndStop (string labelname, bool pauseAtEnd = false)
	{
		bool result = false;
		if (setLabelAndDraw (labelname) == true) {
			playing = true;
			loopLabel = false;
			stopLabel = true;
			pauseLabel = pauseAtEnd;
			endLabel = false;
			result = true;
		} else {
			print (swfexName + "->gotoAndStop(" + labelname + "): can't find label...");
		}
		return result;
	}

	/// <summary>
	/// Plays the label from its start and loops it.
	/// </summary>
	public bool gotoAndPlay (string labelname)
	{
		bool result = false;
		if (setLabelAndDraw (labelname) == true) {
			playing = true;
			loopLabel = true;
			stopLabel = false;
			pauseLabel = false;
			endLabel = false;
			result = true;
		} else {
			print (swfexName + "->gotoAndPlay(" + labelname + "): can't find label...");			
		}
		return result;
	}

	public void stopAll ()
	{
		playing = false;
	}

	//クリップの再生開始（開始時点の指定）
	public void PlayFrom (string frameLabel, float clipStartTime = 0.0f)
	{
		// Delegates to gotoAndPlay with the label, so the label loops from its start.
		gotoAndPlay (frameLabel);
	}
	//クリップの停止
	public void Stop ()
	{
		playing = false;
	}

	public void SetIgnoreLighting (bool ignore)
	{
		IgnoreLighting = ignore ? 1.0f : 0.0f;
	}

	/// <summary>
	/// Stops the playhead by setting fps to zero. Update keeps redrawing the held frame.
	/// </summary>
	public void Pause ()
	{
		fps = 0.0f;
	}

	public void Resume ()
	{
		// Restores the rate saved in Init, so any fps change made after Init is lost.
		fps = defaultFps;
	}

	public bool IsPaused ()
	{
		// Also true when fps was set to 0 any other way.
		return fps == 0.0f;
	}
}
