/*
 * Spawns Total copies of Prefab under the child named Container, at random integer positions from
 * -100 to 99 on x and y, each with a random color from the nine listed. Using material gives each
 * copy its own material instance, so colors don't spread between copies.
 */
using TouchScript.Gestures;
using UnityEngine;
using System.Collections.Generic;

namespace TouchScript.Examples.Colors
{
    public class Colors : MonoBehaviour
    {
        public Transform Prefab;
        public int Total = 10;

        private List<Color> colors = new List<Color>() {Color.blue, Color.cyan, Color.gray, Color.green, Color.magenta, Color.red, Color.white, Color.yellow, Color.black};

        private void Start()
        {
            var container = transform.Find("Container");

            for (int i = 0; i < Total; i++)
            {
                var elem = Instantiate(Prefab);
                elem.SetParent(container);
                elem.localPosition = new Vector3(Random.Range(-100, 100), Random.Range(-100, 100), 0);
                elem.GetComponent<Renderer>().material.color = colors[Random.Range(0, colors.Count)];
            }
        }
    }
}
