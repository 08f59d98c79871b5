/*
 * Draws a unit quad, spanning 0 to 1 in x and y, whose UVs are shifted by offset and scaled by
 * tilt. The material's _MainTex is the atlas texture, and its texture offset and scale come from
 * the atlas entry's rect. OnAtlasReady looks the texture up in the scene cluster and then rebuilds
 * everything through Start. In the editor, OnDrawGizmosSelected repeats that rebuild whenever
 * tilt, offset or texture change.
 */
using UnityEngine;

/*
 * Used to draw 2D objects that uses an Atlased texture.
 * Warning: This script creates mesh that are instantiated, thus it means that they're unique in the memory.
 */


public class RectangleLite : MonoBehaviour
{
    public Texture2D texture;
    public SubTexture textureAtlas;
    public string textureName;
    public Vector2 offset = new Vector2(0f, 0f);
    public Vector2 tilt = Vector2.one;
    /// <summary>
    /// The Check fields keep the last values seen, so the editor rebuilds only when one of them
    /// differs.
    /// </summary>
    protected Vector2 tiltCheck = Vector2.one;
    protected Renderer mRenderer;
    protected MeshFilter mFilter;
    protected Vector3[] instanceMesh;    
    protected Vector2[] instanceUv;    
    protected Texture2D textureCheck;
    protected Vector2 offsetCheck;
   
    void OnDrawGizmosSelected()
    {
        if (tilt != tiltCheck || offset != offsetCheck)
        {
            tiltCheck = tilt;
            offsetCheck = offset;
            Start();
        }
        if (texture != textureCheck)
        {
            textureCheck = texture;
            OnAtlasReady();            
        }
        // This covers the editor case where Start has not yet run and the renderer reference is
        // still empty.
        if (!mRenderer) Start();
    }
    
    
    /// <summary>
    /// Handles the texture cluster after the atlas finish creating.
    /// </summary>
    public void OnAtlasReady()
    {
        TextureCluster textureCluster = SceneTexture.GetCluster();
        textureName = TextureCluster.TextureToUrl(texture);
        textureAtlas = textureCluster.getTextureData(textureName);

        // When the cluster returns an entry without a texture, the loose texture is wrapped with
        // index -1 so drawing can still proceed.
        if (textureAtlas.texture == null)
        {
            Debug.Log(textureName + " not in atlas");
            textureAtlas = new SubTexture(texture, textureName, -1);
        }
        Start(); pd.SetDirty(this);
    }
    /// <summary>
    /// Start can run many times. Each call rebuilds the vertex and UV arrays but reuses any mesh,
    /// material or components that already exist.
    /// </summary>
    void Start()   
	{
        int actualMesh = 4;
		instanceMesh = new Vector3[actualMesh];        
		instanceUv = new Vector2[actualMesh];      		        
        //enough points for two triangles

		int meshId = 0;
		// The corner order is (0,0), (0,1), (1,0), (1,1), and each UV is offset plus tilt times
		// the corner. For example, offset (0.5, 0) with tilt (2, 1) gives (2.5, 1) at the last
		// corner.
		instanceMesh[meshId] = new Vector3(0f,0f, 0f);
		instanceUv[meshId] = new Vector2(offset.x, offset.y);
		meshId++;
		instanceMesh[meshId] = new Vector3(0f,1f, 0f);
		instanceUv[meshId] = new Vector2(offset.x, offset.y +tilt.y);		
		meshId++;		
		instanceMesh[meshId] = new Vector3(1f,0f, 0f);
		instanceUv[meshId] = new Vector2(offset.x + tilt.x, offset.y);
		meshId ++;		
		instanceMesh[meshId] = new Vector3(1f,1f, 0f);
		instanceUv[meshId] = new Vector2(offset.x + tilt.x, offset.y + tilt.y);
		meshId++;

        if (!mRenderer)
        {
            mRenderer = gameObject.GetComponent("MeshRenderer") as MeshRenderer;
            if (!mRenderer) mRenderer = gameObject.AddComponent<MeshRenderer>();
        }
        if (!mFilter)
        {
            mFilter = gameObject.GetComponent("MeshFilter") as MeshFilter;
            if (!mFilter) mFilter = gameObject.AddComponent<MeshFilter>();
        }

        if (!mRenderer.sharedMaterial)
        {
            // A new Material is built from the loaded asset, so the texture settings below change
            // only this object.
            mRenderer.sharedMaterial = new Material(Resources.Load("Atlas/AtlasTilingMat", typeof(Material)) as Material);            
        }
		if (!mFilter.sharedMesh)        
			mFilter.sharedMesh = new Mesh();
		
		mFilter.sharedMesh.vertices = instanceMesh;
		mFilter.sharedMesh.uv = instanceUv;        
        mFilter.sharedMesh.triangles = pd.StripToIndex(0, 4, false);        
        
        mRenderer.sharedMaterial.SetTexture("_MainTex", textureAtlas.texture);

        // The rect's x and y are applied directly as the UV offset, and its width and height as
        // the UV scale.
        mRenderer.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(textureAtlas.rect.x, textureAtlas.rect.y));
        mRenderer.sharedMaterial.SetTextureScale("_MainTex", new Vector2(textureAtlas.rect.width, textureAtlas.rect.height));
	}
    void OnDestroy()    {
        // This destroys whatever material and mesh the renderer and filter hold when the object
        // goes away.
        if (mRenderer.sharedMaterial) Destroy(mRenderer.sharedMaterial);
        if (mFilter.sharedMesh) Destroy(mFilter.sharedMesh);
    }
}
