/*
 * Holds the data for one dialogue line, edited in the Inspector: voice clip, speaking character,
 * side of the screen, text and a vertical offset, each exposed through a read-write property.
 */
using UnityEngine;

public class DialogueInfo : MonoBehaviour
{
	public enum DialoguePosition
	{
		Left,
		Right
	}
	
	[SerializeField]
	private AudioClip _audio;
	[SerializeField]
	private DialogueCharacter _character;
	[SerializeField]
	private DialoguePosition _positionInScreen;
	[SerializeField]
	private string _text;
	
	/// <summary>
	/// Serialized but hidden from the Inspector, so it is saved yet only set through OffsetY.
	/// </summary>
	[SerializeField][HideInInspector]
	private float _offsetY;
	private int _delay;
	
	public AudioClip Audio {
		get {
			return _audio;
		}
		set {
			_audio = value;
		}
	}
	
	public DialoguePosition PositionInScreen {
		get {
			return _positionInScreen;
		}
		set {
			_positionInScreen = value;
		}
	}
	
	public DialogueCharacter Character {
		get {
			return _character;
		}
		set {
			_character = value;
		}
	}
	
	public string Text {
		get {
			return _text;
		}
		set {
			_text = value;
		}
	}
	
	public float OffsetY {
		get {
			return _offsetY;
		}
		set {
			_offsetY = value;
		}
	}
	
	public enum DialogueCharacter
	{
		None,
		dusty,
		darg,
		kitsune,
		elijah
	}
}
