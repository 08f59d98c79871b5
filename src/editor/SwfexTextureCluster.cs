/*
 * Maps texture names to atlas textures and normalized rects. Load reads a cluster index file and
 * its atlas textures from Resources, and registers each SubTexture both in a list, by position,
 * and in a dictionary, by name. getTextureData resolves names through the dictionary, then the
 * list, and then a texture loaded from folderName; out-of-range indices give an empty SubTexture.
 * subBuild converts a packed pixel rect into normalized coordinates, and SortByTextureArea orders
 * entries largest first.
 */
using System;

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class SubTexture
{
	public Texture2D texture;
	public int index = -1;
	public int clusterIndex;
	public string name;

	public Rect rect;

	/// <summary>
	/// By default the rect covers the whole texture, (0,0,1,1), and clusterIndex is -1 until a
	/// loader sets it.
	/// </summary>
	public SubTexture(Texture2D _texture = null, string _name="", int _index=-1)
	{
		texture = _texture;

		index = _index;

		name = _name;

		clusterIndex = -1;
		rect = new Rect(0f, 0f, 1f, 1f);
	}
}




public class SortByTextureArea : IComparer<SubTexture>
{
	public SortByTextureArea()
	{
	}
	/// <summary>
	/// Entries without a texture sort first; the rest go in descending order of area, so a 64x64
	/// texture comes before a 32x32 one.
	/// </summary>
	public int Compare(SubTexture x, SubTexture y)
	{
		if (x.texture == null)
		{
			if (y.texture == null)
				return 0;
			return -1;
		}
		else if (y.texture == null)
			return 1;

		float x1 = x.texture.height * x.texture.width;
		float y1 = y.texture.height * y.texture.width;

		// Compare the areas values
		if (x1 > y1) { return -1; }
		if (x1 < y1) { return 1; }
		return 0;
	}
}
[Serializable]
public class TextureCluster
{
	public int maxTextureSize;

	private int largestTextureSize;

	public bool isDeleteSource;
	public string clusterName;
	public string folderName;//文件夹名
	public bool isSortBySize=true;

	public System.Collections.Generic.List<Texture2D> atlasTextureList=new System.Collections.Generic.List<Texture2D>();
	public System.Collections.Generic.List<SubTexture> subTextureList=new System.Collections.Generic.List<SubTexture>();
	protected Dictionary<string,SubTexture> textureDict=new Dictionary<string,SubTexture>();
	protected System.Collections.Generic.List<SubTexture> buildList=new System.Collections.Generic.List<SubTexture>();
	protected System.Collections.Generic.List<AtlasedTexture> atlasList=new System.Collections.Generic.List<AtlasedTexture>();

	public TextureCluster(int _maxTextureSize)
	{
		maxTextureSize = _maxTextureSize;
		largestTextureSize = maxTextureSize;
	}
	public TextureCluster()
	{
		maxTextureSize=2048;
		largestTextureSize=maxTextureSize;
	}
	public int Count
	{
		get
		{
			return atlasTextureList.Count;
		}
	}
	//clear before re-load or  re-build
	public void Clear()
	{
		folderName=string.Empty;
		atlasTextureList.Clear();
		subTextureList.Clear();
		textureDict.Clear();
		buildList.Clear();
		atlasList.Clear();
	}
	public Texture2D GetAtlasTexture(int index)
	{
		return atlasTextureList[index];
	}

	public void Add(Texture2D _tex,string _name="")
	{
	}

	public void Build()
	{
		buildList.Clear();
		atlasList.Clear();
	}
	//add atlas
	protected bool subBuild(AtlasedTexture _atlas, int _index, SubTexture _texin, int textureSize)
	{
		_texin.index=-1;

		if (_atlas.AddImage(_texin.texture, _texin.name))
		{
			
			var _pos=_atlas.rect;

			_texin.index = _index;

			float x = (int)_pos.x + 2;
			float y = (int)_pos.y + 2;
			float width = (int)_pos.width;
			float height = (int)_pos.height;

			// A 256x2 image gets a height of zero, so every UV for it falls on a single row of the
			// atlas.
			if (height == 2 && width == 256)//for gradient
			{
				Debug.LogWarning(_texin.name + " gradient hack: " + x + "x" + y + " " + width + "x" + height + " forced to ==> " + x + "x" + y + " " + width + "x0");
				height = 0;
			}

			_texin.rect = new Rect(x / textureSize, y / textureSize,
				width / textureSize, height / textureSize);

			return true;
		}

		return false;
	}

	public void ImportSwfex(string swfexName)
	{
		Clear();
		isSortBySize=false;
		isDeleteSource=true;
	}

	//create List_Of_Subtextures
	protected int regSubTexture(SubTexture _texIn)
	{
		
		_texIn.index=subTextureList.Count;
		textureDict.Add(_texIn.name,_texIn);
		subTextureList.Add(_texIn);
		if(subTextureList[_texIn.index]!=_texIn)
		{
			Debug.LogWarning("TextureCluster.addTextureIn() warning: Count!=index");
			 _texIn.index=subTextureList.IndexOf(_texIn);
		}
		
		return _texIn.index;
	}

	/// <summary>
	/// An empty url reloads clusterName. After the atlas count, each record holds a name, an atlas
	/// index and a rect as x, y, width, height, and records are read until the end of the stream.
	/// </summary>
	public void Load(string _url="")
	{
		Clear();
		if(_url==string.Empty){
			_url=clusterName;
		}else{
			clusterName=_url;
		}
		StudioworkIO io=new StudioworkIO();
		if(!io.ReadBinary(_url+"_cluster")){
			return;
		}
		int atlasCount=io.ReadInt();
		for(int i=0;i<atlasCount;i++){
			atlasTextureList.Add(Resources.Load(_url+"_atlas_"+i)as Texture2D);
		}
		while(!io.EOF()){
			SubTexture textureData=new SubTexture(null, string.Empty, -1);
			textureData.name=io.ReadString();
			textureData.index=io.ReadInt();
			textureData.rect=new Rect(io.ReadFloat(),io.ReadFloat(),io.ReadFloat(),io.ReadFloat());
			if(textureData.index>-1){
				textureData.texture=atlasTextureList[textureData.index];
			}
			// Keeps the atlas index in clusterIndex, because regSubTexture overwrites index with
			// the entry's position in the list.
			textureData.clusterIndex=textureData.index;
			regSubTexture(textureData);
		}
		// Closes the StudioworkIO stream that ReadBinary opened.
		io.WriteClose();
	}

	public void LoadAtlasForSwfex(string swfexName)
	{
		Load("Swfex/"+swfexName+"/"+swfexName);
		folderName="Swfex/"+swfexName+"/";
	}

	public static string TextureToUrl(Texture2D _tex)
	{
		return string.Empty;
	}
	public static Texture2D TextureToEditable(string _url)
	{
		return null;
	}
	public static Texture2D TextureToAtlas(string _url)
	{
		return null;
	}
	/// <summary>
	/// Never returns null. When nothing is found, the caller gets a new empty SubTexture that has
	/// not been registered.
	/// </summary>
	public SubTexture getTextureData(string _name)
	{
		if (textureDict.ContainsKey(_name))
		{
			return textureDict[_name];
		}
		else
		{
			for(int i=0;i<subTextureList.Count;i++)
			{
				if(subTextureList[i].name==_name)
				{
					Debug.Log("SwfexTextureCluster dictionary restore texture: "+_name);
					textureDict.Add(_name,subTextureList[i]);
					return subTextureList[i];
				}
			}

			if(_name!=string.Empty){
				Debug.Log("SwfexTextureCluster: "+clusterName+" | looking for: "+folderName+_name);
				Texture2D tex=Resources.Load(folderName+_name)as Texture2D;
				if(tex){
					SubTexture textureData=new SubTexture(tex,_name,-1);
					regSubTexture(textureData);
					// For a loose texture, clusterIndex is set to its list position, not to an
					// atlas index.
					textureData.clusterIndex=textureData.index;
					return textureData;
				}
				
			}
		}

		return new SubTexture(null, string.Empty, -1);
	}
	public SubTexture getTextureData(int _index)
	{
		if(_index<0){
			return new SubTexture(null, string.Empty, -1);
		}
		if(_index>subTextureList.Count-1)
		{
			return new SubTexture(null, string.Empty, -1);
		}
		return subTextureList[_index];
	}
}
