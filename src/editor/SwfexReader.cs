/*
 * Reads a binary animation stream through StudioworkIO into frames, shapes and vertex blocks, and
 * turns the vertex data into mesh buffers. SwfexFrame reads a frame number and then reads shapes
 * for as long as the stream shows one marker; each SwfexShape reads its id, three mask flags and a
 * 2x3 matrix, then reads its elements under a second marker. SwfexVertexBlock keeps each polygon
 * it reads, builds triangle-strip indices on demand, and populate writes transformed positions,
 * atlas-mapped UVs and colours into buffers the caller provides. A material pool hands out copies
 * of one material, and SwfexTextureCluster packs loaded textures into a single atlas and saves it
 * as a PNG.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class SwfexFrame{
	public int frame;
	public int materialCount;
	public int vertexCount;
	/// <summary>
	/// Reads the frame number, then adds one shape for each marker it finds. It stops at the first
	/// mismatch or at the end of the stream, and it returns true in both cases. shapeList is not
	/// cleared first, so calling Read again appends to the shapes already there.
	/// </summary>
	public System.Collections.Generic.List<SwfexShape> shapeList= new System.Collections.Generic.List<SwfexShape>();	public bool Read(StudioworkIO io){
		frame=io.ReadInt();
		while(!io.EOF()){
			if(io.IsEqualByteCode(169, 115, 115, 42)){
				SwfexShape shape=new SwfexShape();
				shape.Read(io);
				shapeList.Add(shape);
			}else{
				return true;
			}
		}
		return true;
	}

}

[System.Serializable]
public class SwfexLabel{
	public string  label;
	public int frameStart=0;
	public int frameEnd=0;
	public int animationFrameStart=0;
	public int animationFrameEnd=0;
	public bool isLoop;


}
/// <summary>
/// Holds its own copy of the material, made with the Material copy constructor, so changing that
/// copy leaves the pool's source material untouched.
/// </summary>
public class PooledObject{
	Material Mat;
	public PooledObject(Material mat){
		Mat=new Material(mat);
	}
	public Material GetMaterial(){
		return Mat;
	}
}
/// <summary>
/// Objects move between _available and _inUse, and GetObject, ReleaseObject and ReleaseObjects lock
/// on _available while they change both lists.
/// </summary>
public class SwfexMaterialPool{
	Material _mat;
	List<PooledObject> _available=new List<PooledObject>();
	List<PooledObject> _inUse=new List<PooledObject>();
	public SwfexMaterialPool(Material mat){
		_mat=mat;
	}
	/// <summary>
	/// Reuses the oldest released object when one exists, and otherwise creates a fresh material
	/// copy; either way the object is tracked as in use.
	/// </summary>
	public PooledObject GetObject(){
		lock(_available){
			if(_available.Count>0){
				PooledObject obj=_available[0];
				_inUse.Add(obj);
				_available.RemoveAt(0);
				return obj;
			}else{
				PooledObject newObj=new PooledObject(_mat);
				_inUse.Add(newObj);
				return newObj;
			}
		}
	}
	public void ReleaseObject(PooledObject po){
		lock(_available){
			_available.Add(po);
			_inUse.Remove(po);
		}
	}
	/// <summary>
	/// Returns every object that is in use to the available list in one step, for example when a
	/// whole frame's worth of materials is finished with.
	/// </summary>
	public void ReleaseObjects(){
		lock(_available){
			foreach(PooledObject obj in _inUse){
				_available.Add(obj);
			}
			_inUse.Clear();
		}
	}
	/// <summary>
	/// Drops the references in both lists without destroying the copied materials they hold.
	/// </summary>
	public void CleanUp(){
		_available.Clear();
		_inUse.Clear();
	}
}
[Serializable]
public class SwfexMatrix3x2{
	public float a;
	public float b;
	public float c;
	public float d;
	public float  tx;
	public float ty; 
	/// <summary>
	/// The stream stores the matrix row by row: a, c, tx for x and then b, d, ty for y, which is
	/// why the fields are read out of alphabetical order.
	/// </summary>
	public bool Read(StudioworkIO io){
		a = io.ReadFloat();
		c = io.ReadFloat();
		tx = io.ReadFloat();
		b = io.ReadFloat();
		d = io.ReadFloat();
		ty = io.ReadFloat();

		return true;
	}
	/// <summary>
	/// x' = a*x + c*y + tx and y' = b*x + d*y + ty, with z left at 0; with a=2, d=1, tx=5,
	/// b=c=ty=0, the point (1,3) becomes (7,3,0).
	/// </summary>
	public Vector3 apply(Vector2 v){
		return new Vector3(){
			x = v.x * a + v.y * c + tx ,
			y = v.x * b + v.y * d + ty 
		};
	}
	public Vector3 apply(Vector3 v){
		return new Vector3(){
			x = v.x * a + v.y * c + tx ,
			y = v.x * b + v.y * d + ty 
		};
	}
	/// <summary>
	/// Unlike the single-vector apply, this also negates y and writes the results into a new array;
	/// with the matrix above, (1,3) becomes (7,-3,0).
	/// </summary>
	public Vector3[] apply(Vector3[] v3array){			
		int length = v3array.Length;
		Vector3 v3;
		v3 = new Vector3();
		Vector3[] resultArray=new Vector3[length];
		for (int i = 0; i < length; i++) {	
			v3.x =v3array[i].x*a+v3array[i].y*c+tx;
			v3.y =v3array[i].x*b+v3array[i].y*d+ty;
			v3.y*=-1.0f;
			resultArray[i]=v3;
		}
		return resultArray;
	}
	/// <summary>
	/// Transforms the range [start, start+size) in place, with the same y negation, and returns the
	/// same array it was given.
	/// </summary>
	public Vector3[] applySub(Vector3[] v3array,int start,int size){		
		Vector3 v3;
		v3 = new Vector3();
		int end=start+size;
		for (int i = start; i < end; i++) {	
			v3.x =v3array[i].x*a+v3array[i].y*c+tx;
			v3.y =v3array[i].x*b+v3array[i].y*d+ty;
			v3.y*=-1.0f;
			v3array[i]=v3;
		}
		return v3array;
	}
}

[Serializable]
public class SwfexShape{	public int id;
	public bool  isBeginSubmitMask;
	public bool  isEndSubmitMask;
	public bool  isDisableMask;	public SwfexMatrix3x2 m3x2=new SwfexMatrix3x2();	public System.Collections.Generic.List<SwfexElement> elementList=new System.Collections.Generic.List<SwfexElement>();
/// <summary>
/// The field order is fixed: id, three mask flags, the matrix, and then the elements, which
/// continue only while the element marker follows.
/// </summary>
public bool Read(StudioworkIO io){		id=io.ReadInt();
		isBeginSubmitMask=io.ReadBool();
		isEndSubmitMask=io.ReadBool();
		isDisableMask=io.ReadBool();
		m3x2.Read(io);

		while(!io.EOF()){
			if(io.IsEqualByteCode(169, 115, 109, 42)){
				SwfexElement ele=new SwfexElement();
				ele.Read(io);
				elementList.Add(ele);
			}else{
				return true;
			}
		}
		return true;
	}
}
[Serializable]
public class SwfexTexture{
	public Texture2D textureAtlas;
	public Rect uv;
	public string url;
}
[Serializable]
public class SwfexAtlas{
	public Texture2D textureAtlas;
	public Rect[] uvArray;
	public string[] urlArray;
	

}
[Serializable]
public class SwfexTextureCluster{
	public Texture2D[] textureArray;
	public System.Collections.Generic.List<SwfexAtlas> atlasList=new System.Collections.Generic.List<SwfexAtlas>();
	public System.Collections.Generic.List<SwfexTexture> textureList=new System.Collections.Generic.List<SwfexTexture>();
	public int maxTextureSize=2048;
	public int padding=3;
	
	public SwfexTextureCluster(){
		
	}
	public void Clear(){
		
		textureArray=null;
		atlasList.Clear();
		textureList.Clear();
	}
	public void Load(string url){
		
	}
	/// <summary>
	/// Resources.Load with the as-cast gives null when the asset is missing or is not a Texture2D,
	/// and the entry is still added in that case.
	/// </summary>
	public void Add(string url){
		
		Texture2D tex=Resources.Load(url)as Texture2D;
		SwfexTexture textureAtlasInfo=new SwfexTexture();
		textureAtlasInfo.url=url;
		textureAtlasInfo.textureAtlas=tex;		
		textureList.Add(textureAtlasInfo);
	}
	public void BuildFromDirectory(string url){
		
	}
	/// <summary>
	/// Reads textureList[0], so at least one texture must have been added. PackTextures returns
	/// rects in 0..1 in the same order as textureArray, so uvArray[i] pairs with urlArray[i].
	/// </summary>
	public void Build(){
		textureArray=new Texture2D[textureList.Count];
		for(int i=0;i<textureList.Count;i++){
			textureArray[i]=textureList[i].textureAtlas;
		}
		
		SwfexAtlas atlas=new SwfexAtlas();
		atlas.textureAtlas=new Texture2D(maxTextureSize,maxTextureSize);
		atlas.textureAtlas.name=textureList[0].url+".atlas";
		atlas.uvArray=atlas.textureAtlas.PackTextures(textureArray,padding,maxTextureSize);
		atlas.urlArray=new string[textureList.Count];
		for(int i=0;i<textureList.Count;i++){
			atlas.urlArray[i]=textureList[i].url;
		}
		atlas.textureAtlas.Apply();
		atlasList.Add(atlas);
		// Writes the PNG into the folder one level above Application.dataPath, named after the
		// first texture's url with ".atlas" appended.
		System.IO.FileStream fos = new System.IO.FileStream(Application.dataPath + ("/../"+ atlas.textureAtlas.name + ".png"), System.IO.FileMode.Create);
		System.IO.BinaryWriter binarywriter = new System.IO.BinaryWriter(fos);
		binarywriter.Write(atlas.textureAtlas.EncodeToPNG());
		binarywriter.Close();
		fos.Close();
	}
	/// <summary>
	/// Returns a new SwfexTexture for the first atlas entry whose url matches, or null when no
	/// atlas contains that url.
	/// </summary>
	public SwfexTexture getTexture(string url){
		
		SwfexTexture textureInfo=null;
		foreach(SwfexAtlas atlas in atlasList){
			for(int i=0;i<atlas.urlArray.Length;i++){
				if(atlas.urlArray[i]==url){
					textureInfo=new SwfexTexture();
					textureInfo.textureAtlas=atlas.textureAtlas;
					textureInfo.uv=atlas.uvArray[i];
					textureInfo.url=atlas.urlArray[i];
					return textureInfo;
				}
			}
		}
		return textureInfo;
	}
}
[Serializable]
public class SwfexVertex{
	public Vector3[] vertex;
	public int[] index;
	public int indexOffset=0;
}
[Serializable]
public class SwfexVertexBlock{
	public int length=0;
	public int count=0;
	public System.Collections.Generic.List<SwfexVertex> vertexList=new System.Collections.Generic.List<SwfexVertex>();
	
	public SwfexVertexBlock(){
		
	}
	public void Clear(){
		
		vertexList.Clear();
		length=0;
		count=0;
	}
	/// <summary>
	/// The leading int counts floats, two per vertex, so 10 gives 5 vertices and (5-2)*3 = 9 strip
	/// indices; with 2 or fewer vertices the index array is empty. Setting indexOffset to -1 makes
	/// the first GetIndexArray call fill the indices.
	/// </summary>
	public bool Read(StudioworkIO io){
		SwfexVertex vertex=new SwfexVertex();
		int vertexLength=0;
		int indexLength=0;
		int tempUVLength=0;
		
		vertexLength=io.ReadInt()/2;
		
		if(vertexLength>2){
			indexLength=(vertexLength-2)*3;
		}
		
		vertex.vertex=new Vector3[vertexLength];
		vertex.index=new int[indexLength];
		vertex.indexOffset=-1;

		Vector3 v3;
		v3.z=0;
		for(int i=0;i<vertexLength;i++){
			
			v3.x=io.ReadFloat();
			v3.y=io.ReadFloat();
			vertex.vertex[i]=v3;
		}
		for(int i=0;i<tempUVLength;i++){
			io.ReadFloat();
			io.ReadFloat();
		}
		vertexList.Add(vertex);

		length+=vertexLength;
		count++;
		
		return true;
	}
	public int GetVertexSize(int _index){
		return vertexList[_index].vertex.Length;
	}
	
	/// <summary>
	/// Returns the cached array when the offset has not changed. Otherwise it rewrites the same
	/// array in place as a triangle strip with alternating winding; for 4 vertices at offset 10
	/// this gives 10,11,12 then 12,11,13. Arrays returned earlier for this mesh change too.
	/// </summary>
	public int[] GetIndexArray(int _meshIndex, int _offset)
	{
		if(vertexList[_meshIndex].indexOffset==_offset)
		{
			return vertexList[_meshIndex].index;
		}
		int[] _index=vertexList[_meshIndex].index;
		int _end=vertexList[_meshIndex].vertex.Length+_offset;
		int _j=0;
		bool isZ=false;
		for(int i=2+_offset,n=_end;i<n;i++){
			if(isZ){
				_index[_j]=i-1;
				_j++;
				_index[_j]=i-2;
				_j++;				
			}else{
				
				_index[_j]=i-2;
				_j++;
				_index[_j]=i-1;
				_j++;
			}
			isZ=(isZ==false);		
			_index[_j]=i;
			_j++;	
		}		
		vertexList[_meshIndex].indexOffset=_offset;
		return _index;
	}
/// <summary>
/// Fills one slot per vertex of the element's mesh, starting at _index, and returns the next free
/// slot so calls can be chained. Every buffer needs room for _index plus the vertex count. color1
/// is scaled to bytes, while color2 stays as floats for the additive channel.
/// </summary>
public int populate(SwfexShape _shape, SwfexElement _element,Vector3[] _v3Buffer, Vector2[] _uvBuffer, int _index, float _scale,float _width,float _height,SubTexture atlas,Color32[] _colorBuffers, Vector4[] _colorAddBuffers){
		
		Color32 _colorFormat;
		Vector4 _colorAddFormat;
		Vector3 _new;Vector2 _newUV;
		Vector3[] _temp=vertexList[_element.meshIndex].vertex;
		for(int i=0,n=_temp.Length;i<n;i++){
			
			_newUV=pd.STtoUV(_temp[i],_element.vST);
			// The v value is flipped and then scaled into the sub-texture rect: with UV
			// (0.25,0.25) and rect x=0.5, y=0, w=0.5, h=0.5, it becomes (0.625,0.375).
			_newUV.y=1-_newUV.y;
			_newUV.x=_newUV.x*atlas.rect.width+atlas.rect.x;
			_newUV.y=_newUV.y*atlas.rect.height+atlas.rect.y;
			
			_uvBuffer[_index]=_newUV;
			_new=_shape.m3x2.apply(_temp[i]);
			// Flips y back and centres the shape on its canvas: with width 100 and height 50, the
			// point (10,20) becomes (10,-20) and then (-40,5) before scaling.
			_new.y=-_new.y;
			_new.x-=_width/2.0f;
			_new.y+=_height/2.0f;
			_v3Buffer[_index]=_new*_scale;
			
			_colorFormat=new Color32();
			_colorFormat.r=(byte)(_element.color1.r*255);
			_colorFormat.g=(byte)(_element.color1.g*255);
			_colorFormat.b=(byte)(_element.color1.b*255);
			_colorFormat.a=(byte)(_element.color1.a*255);
			
			_colorAddFormat=new Vector4();
			_colorAddFormat.x=_element.color2.r;
			_colorAddFormat.y=_element.color2.g;
			_colorAddFormat.z=_element.color2.b;
			_colorAddFormat.w=_element.color2.a;
			_colorBuffers[_index]=_colorFormat;
			_colorAddBuffers[_index]=_colorAddFormat;
			_index++;
		}
		
		return _index;
	}
}
