/*
 * Changes one field of the game state's play stats, found by name through reflection, by parsing a
 * string value into the field's type and then setting, adding or subtracting it.
 */
using UnityEngine;

public class PlayStatModifier : MonoBehaviour
{
    /// <summary>
    /// None matches no branch, so numeric fields stay unchanged; bool fields ignore the operation.
    /// </summary>
    public enum PlayStatModifierType
    {
        None,
        Add,
        Subtract,
        Set
    }

    /// <summary>
    /// Must name a public field of the play stats type, since GetField with only a name finds
    /// public members.
    /// </summary>
    public string field;
    public string value;
    public PlayStatModifierType operation;

    private void Start()
    {
    }

    private void ModifyPlayStat()
    {
        // The field is looked up on the runtime type of playStats; a value that fails to parse for
        // the field's type changes nothing.
        System.Type iter = Singlet<GameState>.Instance.playStats.GetType();
        System.Reflection.FieldInfo field = iter.GetField(this.field);

        // Bool is expected to be a boolean
        if (field.FieldType == typeof(bool))
        {
            bool result = false;

            // Bool fields are always overwritten with the parsed value, whatever the operation.
            if (bool.TryParse(this.value, out result))
            {
                field.SetValue(Singlet<GameState>.Instance.playStats, result);
            }
        }
        // Float is expected to be a float
        else if (field.FieldType == typeof(float))
        {
            float result = 0f;

            if (float.TryParse(this.value, out result))
            {
                // Set overwrites the field, so value "2.5" stores 2.5.
                if (this.operation == PlayStatModifierType.Set) // Overwrite
                {
                    field.SetValue(Singlet<GameState>.Instance.playStats, result);
                }
                else if (this.operation == PlayStatModifierType.Add) // Addition
                {
                    // Add and Subtract read the current value, combine it with the parsed one and
                    // write the result back.
                    field.SetValue(Singlet<GameState>.Instance.playStats, (float)field.GetValue(Singlet<GameState>.Instance.playStats) + result);
                }
                else if (this.operation == PlayStatModifierType.Subtract) // Subtract
                {
                    field.SetValue(Singlet<GameState>.Instance.playStats, (float)field.GetValue(Singlet<GameState>.Instance.playStats) - result);
                }
            }
        }
        // Int is expected to be an int
        else if (field.FieldType == typeof(int))
        {
            int result = 0;
            
            if (int.TryParse(this.value, out result))
            {
                if (this.operation == PlayStatModifierType.Set)
                {
                    field.SetValue(Singlet<GameState>.Instance.playStats, result);
                }
                else if (this.operation == PlayStatModifierType.Add)
                {
                    field.SetValue(Singlet<GameState>.Instance.playStats, (int)field.GetValue(Singlet<GameState>.Instance.playStats) + result);
                }
                else if (this.operation == PlayStatModifierType.Subtract)
                {
                    field.SetValue(Singlet<GameState>.Instance.playStats, (int)field.GetValue(Singlet<GameState>.Instance.playStats) - result);
                }
            }
        }
        // Byte is expected to be a byte
        else if (field.FieldType == typeof(byte))
        {
            byte result = 0;

            if (byte.TryParse(this.value, out result))
            {
                if (this.operation == PlayStatModifierType.Set)
                {
                    field.SetValue(Singlet<GameState>.Instance.playStats, result);
                }
                else if (this.operation == PlayStatModifierType.Add)
                {
                    // The sum is cast back to byte and wraps: 250 plus 10 stores 4.
                    field.SetValue(Singlet<GameState>.Instance.playStats, (byte)((byte)field.GetValue(Singlet<GameState>.Instance.playStats) + result));
                }
                else if (this.operation == PlayStatModifierType.Subtract)
                {
                    // Subtraction wraps the same way: 3 minus 5 stores 254.
                    field.SetValue(Singlet<GameState>.Instance.playStats, (byte)((byte)field.GetValue(Singlet<GameState>.Instance.playStats) - result));
                }
            }
        }
        // Any other case it is a ushort
        else
        {
            ushort result = 0;

            // The value must parse as a whole number from 0 to 65535.
            if (ushort.TryParse(this.value, out result))
            {
                if (this.operation == PlayStatModifierType.Set)
                {
                    field.SetValue(Singlet<GameState>.Instance.playStats, result);
                }
                else if (this.operation == PlayStatModifierType.Add)
                {
                    field.SetValue(Singlet<GameState>.Instance.playStats, (ushort)((ushort)field.GetValue(Singlet<GameState>.Instance.playStats) + result));
                }
                else if (this.operation == PlayStatModifierType.Subtract)
                {
                    // Wraps like the byte case: 5 minus 10 stores 65531.
                    field.SetValue(Singlet<GameState>.Instance.playStats, (ushort)((ushort)field.GetValue(Singlet<GameState>.Instance.playStats) - result));
                }
            }
        }
    }
}
