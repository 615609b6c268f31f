using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only holds the two lists; nothing in this class toggles them.
/// </summary>
public class iOSTweaks : MonoBehaviour
{
	// Objects that need to be disabled in iOS
	[SerializeField] public GameObject[] DisableGameObjects;
	// Objects must not be disabled in iOS
	[SerializeField] public GameObject[] EnableGameObjects;
}
