// Stand-in for the Leguar Dot Matrix display asset (namespace Leguar.DotMatrix): the display component,
// whose Update drives its controller in simulated time. No dots are drawn; the text on show is kept.
using UnityEngine;

namespace Leguar.DotMatrix
{
    public class DotMatrix : MonoBehaviour
    {
        Controller controller;

        public Controller GetController() => controller ?? (controller = new Controller());

        void Update() => GetController().Run(Time.deltaTime);
    }
}
