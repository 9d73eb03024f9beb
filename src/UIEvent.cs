/*
 * An empty class with no members; UIItem's second Execute overload takes it.
 */
using UnityEngine;

public class UIEvent {

}
