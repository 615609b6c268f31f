/*
 * Data for one drawn tab column: its column number, per-string fret labels and dot images.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Takt : MonoBehaviour
{
    public int number;
    public List<Text> textList;
    public List<Image> imageList;
}
