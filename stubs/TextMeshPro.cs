// A stand-in for Unity's TextMeshPro package, not the package: a text writes a line to the console when
// it changes, in place of a screen.
using System;
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Component
    {
        string value = "";

        public string text
        {
            get => value;
            set
            {
                if (value != this.value)
                {
                    Console.WriteLine($"[text] {gameObject.name}: \"{value}\"");
                }
                this.value = value;
            }
        }
    }
}
