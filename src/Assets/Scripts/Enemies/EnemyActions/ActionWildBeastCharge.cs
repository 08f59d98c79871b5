using UnityEngine;
using System.Collections;

// Charge of the wild beasts (kangaroo...): the plain charge, left open for their own timing
class ActionWildBeastCharge : ActionCharge
{
}
