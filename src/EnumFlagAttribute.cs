/*
 * Unity property attribute that stores an optional enum name given to its constructor.
 */
using UnityEngine;

public class EnumFlagAttribute : PropertyAttribute {
    public string enumName;

    public EnumFlagAttribute() {
    }

    public EnumFlagAttribute(string name) {
        this.enumName = name;
    }
}
