using UnityEngine;

/// <summary>
/// Used to adjust tiling texture to match real size with pixel unit and scale. 
/// </summary>
[ExecuteInEditMode]
public class RunTimeTileSetting : MonoBehaviour
{
    /// <summary>
    /// Texture size.
    /// </summary>
    public Vector2 pixelSize;
         
    /// <summary>
    /// Number of tiling
    /// </summary>
    public Vector2 tileSize;        
    
    private Renderer image;

    private Vector2 unitSize;

    //Texture's 1 pixel value in unit
    public float pixelPerUnit = 32f;

    void Start()
    {
        image = GetComponent<Renderer>();
        if (Application.isPlaying){
            
            image.material.mainTextureScale = tileSize;
        }        
    }    
}
