using UnityEngine;
using System.Collections.Generic;

// One atlas page filled row by row: AddImage finds a free slot (image plus padding on each side)
// and leaves the slot in rect (x, y of the slot, width, height of the image).
public class AtlasedTexture
{
	public int size;
	public int padding = 2;
	public Rect rect;
	public List<Texture2D> imageList = new List<Texture2D>();
	public List<string> nameList = new List<string>();
	public List<Rect> rectList = new List<Rect>();

	protected int cursorX = 0;
	protected int rowY = 0;
	protected int rowHeight = 0;

	public AtlasedTexture(int _size = 2048)
	{
		size = _size;
	}

	public bool AddImage(Texture2D _tex, string _name)
	{
		if (_tex == null)
		{
			return false;
		}
		int width = _tex.width + padding * 2;
		int height = _tex.height + padding * 2;
		if (width > size || height > size)
		{
			return false;
		}
		int x = cursorX;
		int y = rowY;
		int nextRowHeight = rowHeight;
		if (x + width > size)
		{
			x = 0;
			y += rowHeight;
			nextRowHeight = 0;
		}
		if (y + height > size)
		{
			return false;
		}
		cursorX = x + width;
		rowY = y;
		rowHeight = Mathf.Max(nextRowHeight, height);

		rect = new Rect(x, y, _tex.width, _tex.height);
		imageList.Add(_tex);
		nameList.Add(_name);
		rectList.Add(rect);
		return true;
	}
}
