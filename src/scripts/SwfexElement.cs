/*
 * Holds one textured piece of a shape; Read fills texture mode, name, mesh index, two colors and
 * six floats in that fixed order.
 */
using UnityEngine;

[System.Serializable]
public class SwfexElement
{
	public int textureMode;
	public string textureName;
	public int meshIndex;
	public Color color1;
	public Color color2;
	public float[] vST;
	
	// Not a part of the SWFex data. For storage.
	public int textureIndex;
	public SwfexElement( ) { }
	
	public bool Read( LordarioIO io )
	{
		textureMode = io.ReadInt();
		textureName = io.ReadString();
		meshIndex = io.ReadInt();
		float[] color = io.ReadArrayFloat( 8 );
		color1.r = color[ 0 ];
		color1.g = color[ 1 ];
		color1.b = color[ 2 ];
		color1.a = color[ 3 ];
		color2.r = color[ 4 ];
		color2.g = color[ 5 ];
		color2.b = color[ 6 ];
		color2.a = color[ 7 ];
		vST = io.ReadArrayFloat( 6 );
		// A value of -2 marks the index as unresolved until LoadBinary sets it from the cluster.
		textureIndex = -2;

		return true;
	}
}
