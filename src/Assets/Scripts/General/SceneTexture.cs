/*
 * Creates one static TextureCluster on the first GetCluster call and returns that same instance
 * afterwards.
 */
using UnityEngine;

public class SceneTexture : MonoBehaviour
{
    private static TextureCluster cluster;
        
    public static TextureCluster GetCluster()
    {
        if(cluster == null)
        {
            cluster = new TextureCluster();
        }
        return cluster;
    }
}
