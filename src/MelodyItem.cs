/*
 * Groups the name Text, icon Image and Button of one melody entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class MelodyItem : MonoBehaviour
{
    public Text nameText;
    public Image iconImage;
    public Button button;
}
