/*
 * Context-menu check that splits sample integers into the part below 1000 and the thousands part,
 * then prints both.
 */
using UnityEngine;

public class ConvertDebug : MonoBehaviour
{
    [ContextMenu("Check")]
    void Check()
    {
        int x = 1;
        int xx = 12;
        int xxx = 203;
        int xL = x % 1000;
        int xxL = xx % 1000;
        int xxxL = xxx % 1000;
        print(xL + " " + xxL + " " + xxxL);

        // Removing the low part first makes the division exact: 203 splits into 203 and 0.
        int xH = (x - xL) / 1000;
        int xxH = (xx - xxL) / 1000;
        int xxxH = (xxx - xxxL) / 1000;

        print(xH + " " + xxH + " " + xxxH);
    }
}
