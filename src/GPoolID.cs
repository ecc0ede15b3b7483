using UnityEngine;

/// <summary>
/// Marks a pooled object with the key (resource path) of the pool it returns to.
/// </summary>
public class GPoolID : MonoBehaviour
{
	public string id = null;
}
