// Stand-in of the SmoothMoves bone-animation plugin: only its namespace is used (SupporterEditor.cs imports it).
using UnityEngine;

namespace SmoothMoves
{
	public class BoneAnimation : MonoBehaviour
	{
	}
}
