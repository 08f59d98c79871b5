/*
 * Loads an animation asset from three binary resources named after it (a label file, a mesh file
 * and an animation file) and derives per-frame drawing budgets from them. LoadBinary first resets
 * the collections and counters. It then reads the size, fps and label ranges, has the texture
 * cluster import and load its atlas, fills the vertex block, and reads the frames. A final pass
 * over every element resolves texture indices, counts distinct clusters and records the largest
 * vertex and material counts with the frame where each occurs. Both FindLabel overloads search the
 * labels built by LoadBinary, so they find nothing before a load.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SwfexAsset
{
	public string swfexName = string.Empty;
	public float defaultHeight = 0f;	// SWF Height
	public float defaultWidth = 0f;	// SWF Width
	public float buildScale = 0.002f;
	public float defaultFps;

	public int frameTotal = 0;
	public int materialMax = 0;
	public int materialMaxAt = 0;
	public int vertexMax = 0;
	public int vertexMaxAt = 0;
	public TextureCluster cluster;
	public int clusterCount = 0;

	public List<SwfexLabel> labelList = new List<SwfexLabel>();
	public SwfexVertexBlock vertexBlock = new SwfexVertexBlock();
	public List<SwfexFrame> frameList = new List<SwfexFrame>();

	public SwfexAsset( int _maxTextureSize )
	{
		this.cluster = new TextureCluster( _maxTextureSize );
	}

    public SwfexAsset()
    {
        this.cluster = new TextureCluster();
    }

	/// <summary>
	/// Exact, case-sensitive match that returns the first hit or null; stored names are the renamed
	/// ones produced by LoadBinary, such as "Walk" rather than "Move".
	/// </summary>
	public SwfexLabel FindLabel( string label )
	{
		for( int i = 0; i < labelList.Count; i++ )
		{
			if( labelList[ i ].label == label )
			{
				return labelList[ i ];
			}
		}

		return null;
	}
	
	/// <summary>
	/// Keeps the last label in list order whose frameStart is at or below frameI and never checks
	/// frameEnd. With starts 1, 10 and 25, frameI 12 gives the label starting at 10, and frameI 99
	/// gives the one at 25; a frameI below the first start gives null.
	/// </summary>
	public SwfexLabel FindLabel( int frameI )
	{
		SwfexLabel nearestLabel = null;
		for( int i = 0; i < labelList.Count; i++ )
		{
			if( labelList[ i ].frameStart <= frameI )
			{
				nearestLabel = labelList[ i ];
			}
		}
		if( nearestLabel != null )
		{
			Debug.Log( "SwfexPlayer->FindLabel(" + frameI + "):" + nearestLabel.label + "^" + nearestLabel.frameEnd );
		}
		else
		{
			Debug.Log( "SwfexPlayer->FindLabel(" + frameI + "): nearestLabel == null" );
		}
		return nearestLabel;
	}

	public bool LoadBinary( string _swfexName )
	{
		this.swfexName = _swfexName;
		labelList.Clear();
		frameList.Clear();
		vertexBlock.Clear();
		frameTotal = 0;
		materialMax = 0;
		vertexMax = 0;
		// The clears above run first, so an empty name still leaves the asset emptied.
		if( swfexName == string.Empty ) { return false; }

		LordarioIO io = new LordarioIO();

		// For a name "Hero" this gives "Swfex/Hero/Hero_label".
		string labelName = "Swfex/" + swfexName + "/" + swfexName + "_label";
		string meshName = "Swfex/" + swfexName + "/" + swfexName + "_mesh";
		string animName = "Swfex/" + swfexName + "/" + swfexName + "_anim";



        if (!io.ReadBinary(labelName)) { return false; }
		defaultWidth = io.ReadFloat();
		defaultHeight = io.ReadFloat();
		defaultFps = io.ReadFloat();
		int frameEnd;
		
		SwfexLabel cLabel;
		// The label file holds pairs of a start frame and a name. When the file ends after the
		// first pair, that int is treated as one past the end of a single label: 31 gives frames 1
		// to 30 and animation frames 0 to 29.
		int frameStart = io.ReadInt();
		string label = io.ReadString();
		if( io.EOF() )
		{
			cLabel = new SwfexLabel();
			cLabel.label = label;
			cLabel.frameStart = 1;
			cLabel.frameEnd = frameStart - 1;
			cLabel.animationFrameStart = 0;
			cLabel.animationFrameEnd = frameStart - 1;
			labelList.Add( cLabel );
		}
		else
		{
			while( !io.EOF() )
			{				
				// Each int read here is the next label's start, so the current label ends one
				// before it. With "Idle" at 1 and a next value of 20, Idle covers frames 1 to 19
				// and animation frames 0 to 18. The loop stops once the name read after a start
				// value reaches end of file, so the last start value only closes the previous
				// label.
				frameEnd = io.ReadInt() - 1;
				
				cLabel = new SwfexLabel();
	
				// The renames run in order: "StunExitLoop" sets isLoop, becomes "StunExit", then
				// "HeavyDamageExit", and finally "HeavyDamageRecover".
				if( label.EndsWith( "Loop" ) )
				{
					cLabel.isLoop = true;
					label = label.Substring( 0, label.Length - 4 );
				}
				if( label.StartsWith( "Move" ) )
				{
					label = "Walk" + label.Substring( 4, label.Length - 4 );
				}
				if( label.StartsWith( "Stun" ) )
				{
					label = "HeavyDamage" + label.Substring( 4, label.Length - 4 );
				}
				if( label == "HeavyDamageExit" ) { label = "HeavyDamageRecover"; }
				if( label == "Die" ) { label = "HeavyDamageLand"; }
				if( label == "Light hit Recover" ) { label = "Damage"; }
				
				cLabel.label = label;
				cLabel.frameStart = frameStart;
				cLabel.frameEnd = frameEnd;
				cLabel.animationFrameStart = 0;
				cLabel.animationFrameEnd = frameEnd - frameStart;
				
				labelList.Add( cLabel );
				
				frameStart = frameEnd + 1;
				label = io.ReadString();
			}
		}
		

		// The atlas must be loaded before the texture lookups in the final pass.
		cluster.ImportSwfex( swfexName );
		cluster.LoadAtlasForSwfex( swfexName );

        if (!io.ReadBinary(meshName)) { return false; }

		vertexBlock.Clear();
		
		while( !io.EOF() )
		{
			if( io.IsEqualByteCode ( 169, 115, 118, 42 ))
			{
				vertexBlock.Read( io );
			}
		}

		
		if( !io.ReadBinary( animName ) ) { return false; }

		SwfexFrame frame;
		
		while( !io.EOF() )
		{
			
      // Any top-level record other than a frame marker aborts the load with false and leaves the
      // lists partly filled.
      if( io.IsEqualByteCode ( 169, 115, 102, 42 ))
			{
				frame = new SwfexFrame();
				frame.Read( io );
				frameList.Add( frame );
			}
			else if( io.IsEqualByteCode ( 169, 115, 109, 42 ))
			{
				Debug.LogError( swfexName + "'s FOUND HANGING ELEMENT WITHOUT SHAPE! ABORT" );
				return false;
			}
			else
			{
				Debug.LogError( swfexName + "'s FOUND UNHANDLED! ABORT" );
				return false;
			}
		}

		frameTotal = frameList.Count;
		clusterCount = 0;
		int fi = 0;
		int si = 0;
		int sLen = 0;
		int ei = 0;
		int eLen = 0;
		SwfexShape shape;
		SwfexElement element;
		List<int> listClusterIndex = new List<int>();
		listClusterIndex.Clear();
		// Each frame starts at 1 material and 4 vertices. Every element adds one material and its
		// mesh's vertex count, and each masked shape adds one material and 4 vertices. For
		// example, one masked shape with two 4-vertex elements gives 16 vertices and 4 materials.
		// Because only strictly larger counts replace the maxima, the recorded frame is the first
		// one to reach each peak.
		for( fi = 0; fi < frameTotal; fi++ )
		{
			frame = frameList[ fi ];
			frame.materialCount = 1;
			frame.vertexCount = 4;
			for( si = 0, sLen = frame.shapeList.Count; si < sLen; si++ )
			{
				shape = frame.shapeList[ si ];
				eLen = shape.elementList.Count;
				for( ei = 0; ei < eLen; ei++ )
				{
					element = shape.elementList[ ei ];
					// Cluster indices below zero are skipped and duplicates are ignored, so
					// clusterCount is the number of different clusters used across all frames.
					SubTexture subTexture = cluster.getTextureData( element.textureName );
					element.textureIndex = subTexture.index;
					if( subTexture.clusterIndex > -1 && !listClusterIndex.Contains( subTexture.clusterIndex ) )
					{
						listClusterIndex.Add( subTexture.clusterIndex );
					}

					frame.vertexCount += vertexBlock.GetVertexSize( element.meshIndex );
				}
				frame.materialCount += eLen;
				if( shape.isDisableMask )
				{
					frame.materialCount++;
					frame.vertexCount += 4;
				}
			}
			if( vertexMax < frame.vertexCount )
			{
				vertexMax = frame.vertexCount;
				vertexMaxAt = frame.frame;
			}
			if( materialMax < frame.materialCount )
			{
				materialMax = frame.materialCount;
				materialMaxAt = frame.frame;
			}
		}
		clusterCount = listClusterIndex.Count;

		return true;
	}
	
}
