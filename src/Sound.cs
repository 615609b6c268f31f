/*
 * Maps child AudioSources into a [string, fret] grid whose rows start at 1, leaving row 0 empty.
 */
using System.Linq;
using UnityEngine;

public class Sound : MonoBehaviour
{
    public AudioSource[,] sound;
    string log;
    
    public bool isBass;

	void Awake ()
    {
        log = "";

        if (!isBass)
        {
            sound = new AudioSource[7, 7];
            
            var au = transform.GetComponentsInChildren<AudioSource>().ToList();
            for (int i = 6; i > 0; i--)
            {
                for (int j = 0; j < 7; j++)
                {
                    // Rows are filled from 6 down. Row 6 takes children 0–6, row 5 takes 5–11, row
                    // 3 takes 15–21, row 2 takes 19–25 and row 1 takes 24–30. Adjacent rows
                    // therefore share sources, and at least 31 children are needed.
                    sound[i, j] = au[(6 - i) * 5 + j + (i == 1 ? -1 : 0) + (i == 2 ? -1 : 0)];
                }
            }
        }
        else
        {
            sound = new AudioSource[5, 7];

            var au = transform.GetComponentsInChildren<AudioSource>().ToList();
            for (int i = 1; i < 5; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    // Four rows of seven with no overlap, using children 0–27.
                    sound[i, j] = au[(i - 1) * 7 + j];
                }
            }
        }
    }
}
