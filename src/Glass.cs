using UnityEngine;

/// <summary>
/// A glass on a cell; it breaks when a ball on its cell is removed.
/// </summary>
public class Glass : MonoBehaviour
{
}
