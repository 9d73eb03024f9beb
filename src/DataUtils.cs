/*
 * Copies public instance fields from one object into a new object by matching field names. Along
 * the way it turns plain numeric, bool, float and string values into their CodeStage ObscuredTypes
 * counterparts, or decrypts obscured values back to plain ones. Convert compares every source
 * field with every destination field. Equal types are copied as they are; otherwise a branch is
 * chosen by destination type and then by source type. One matched pair with no branch makes the
 * whole call return null. CopyComponent separately clones a Unity component's public fields and
 * writable properties onto another GameObject by reflection.
 */
using System.Reflection;
using System.Linq;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Holds no state; Convert is static, while CopyComponent is an instance method, so calling it
/// needs a DataUtils instance.
/// </summary>
public class DataUtils {

    /// <summary>
    /// Takes in any object and tries to find public fields with the same name as a DataUtils object.  If it finds it it copies the values
    /// Preventing sending items or stats over to the server,
    /// </summary>
    public static T Convert<T>(object stats) where T : class, new()
    {
        // This will convert data from the server into an object that we can use
        T playerStats = new T();

        // A null stats throws NullReferenceException here, before anything is copied. Only public
        // instance fields, including inherited ones, take part; properties and non-public fields
        // on either side are ignored.
        FieldInfo[] convertingFrom = stats.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
        // Destination fields of T that never find a same-named source field keep whatever value
        // T's parameterless constructor gave them.
        FieldInfo[] convertingTo = playerStats.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);

        // Cleared by any matched pair that has no branch below. The loops still finish copying the
        // remaining fields, but the finished object is then discarded.
        bool convertedSuccessfuly = true;
        // Each source field is checked against every destination field, so the cost grows with the
        // product of the two field counts. Source fields with no same-named destination are
        // skipped silently.
        for (int i = 0; i < convertingFrom.Length; i++)
        {
            for (int j = 0; j < convertingTo.Length; j++)
            {

                // Names are compared with ordinal, case-sensitive string equality, so hp and HP do
                // not match.
                if (convertingFrom[i].Name == convertingTo[j].Name)
                {
                    Type fromFieldType = convertingFrom[i].FieldType;
                    Type toFieldType = convertingTo[j].FieldType;

                    // If the field types are the same the value is copied directly
                    if (fromFieldType == toFieldType)
                    {
                        // For reference types this copies the reference, so both objects share the
                        // same instance afterwards; a null value is copied as null.
                        convertingTo[j].SetValue(playerStats, convertingFrom[i].GetValue(stats));
                    }
                    // Now manually try to convert it to the destination type.
                    else
                    {
                        // OBSCURED UINT
                        if (toFieldType == typeof(ObscuredUInt))
                        {

                            // Starts from a default-constructed value. If the source is none of
                            // the four integer types listed, that default is what gets written,
                            // and the pair is not counted as a failure.
                            ObscuredUInt obscured = new ObscuredUInt();

                            // Because some items like ObscuredUInt are Microsoft value types "structures" we need to create a new one to set its values
                            if (fromFieldType == typeof(int))
                            {
                                // The boxed value must be unboxed as its exact type before the
                                // numeric cast. In the default unchecked context a negative int
                                // such as -5 becomes 4294967291.
                                obscured = (uint)(int)convertingFrom[i].GetValue(stats);
                            }
                            else if (fromFieldType == typeof(uint))
                            {
                                obscured = (uint)convertingFrom[i].GetValue(stats);
                            }
                            else if (fromFieldType == typeof(short))
                            {
                                obscured = (uint)(short)convertingFrom[i].GetValue(stats);
                            }
                            else if (fromFieldType == typeof(ushort))
                            {
                                // A ushort widens to uint with no change, so 65535 stays 65535.
                                obscured = (ushort)convertingFrom[i].GetValue(stats);
                            }

                            convertingTo[j].SetValue(playerStats, obscured);
                        }
                        // OBSCURED INT
                        else if (toFieldType == typeof(ObscuredInt))
                        {
                            // Same pattern as the ObscuredUInt branch: an unlisted source type
                            // writes this default-constructed value.
                            ObscuredInt obscured = new ObscuredInt();

                            // Because some items like ObscuredUInt are Microsoft value types "structures" we need to create a new one to set its values
                            if (fromFieldType == typeof(int))
                            {
                                obscured = (int)convertingFrom[i].GetValue(stats);
                            }
                            else if (fromFieldType == typeof(uint))
                            {
                                // A uint above int.MaxValue turns negative in the unchecked cast,
                                // e.g. 3000000000 becomes -1294967296.
                                obscured = (int)(uint)convertingFrom[i].GetValue(stats);
                            }
                            else if (fromFieldType == typeof(short))
                            {
                                obscured = (int)(short)convertingFrom[i].GetValue(stats);
                            }
                            else if (fromFieldType == typeof(ushort))
                            {
                                obscured = (int)(ushort)convertingFrom[i].GetValue(stats);
                            }

                            convertingTo[j].SetValue(playerStats, obscured);
                        }
                        // OBSCURED USHORT
                        else if (toFieldType == typeof(ObscuredUShort))
                        {
                            ObscuredUShort obscured = new ObscuredUShort();

                            // Because some items like ObscuredUInt are Microsoft value types "structures" we need to create a new one to set its values
                            if (fromFieldType == typeof(ushort))
                            {
                                obscured = (ushort)convertingFrom[i].GetValue(stats);
                            }
                            else if (fromFieldType == typeof(short))
                            {
                                obscured = (ushort)(short)convertingFrom[i].GetValue(stats);
                            }
                            else if (fromFieldType == typeof(int))
                            {
                                // Narrowing keeps only the low 16 bits in the unchecked context:
                                // 70000 becomes 4464, and -1 becomes 65535.
                                obscured = (ushort)(int)convertingFrom[i].GetValue(stats);
                            }
                            else if (fromFieldType == typeof(uint))
                            {
                                obscured = (ushort)(uint)convertingFrom[i].GetValue(stats);
                            }

                            convertingTo[j].SetValue(playerStats, obscured);
                        }
                        // OBSCURED SHORT
                        else if (toFieldType == typeof(ObscuredShort))
                        {
                            ObscuredShort obscured = new ObscuredShort();

                            // Because some items like ObscuredUInt are Microsoft value types "structures" we need to create a new one to set its values
                            if (fromFieldType == typeof(ushort))
                            {
                                // A ushort above 32767 turns negative, e.g. 40000 becomes -25536.
                                obscured = (short)(ushort)convertingFrom[i].GetValue(stats);
                            }
                            else if (fromFieldType == typeof(short))
                            {
                                obscured = (short)convertingFrom[i].GetValue(stats);
                            }
                            else if (fromFieldType == typeof(int))
                            {
                                obscured = (short)(int)convertingFrom[i].GetValue(stats);
                            }
                            else if (fromFieldType == typeof(uint))
                            {
                                obscured = (short)(uint)convertingFrom[i].GetValue(stats);
                            }

                            convertingTo[j].SetValue(playerStats, obscured);
                        }

                        // OBSCURED BYTE
                        else if (toFieldType == typeof(ObscuredByte) &&
                            fromFieldType == typeof(byte))
                        {
                            // Byte, float and bool destinations each accept exactly one source
                            // type. Any other source skips every later branch, since none of them
                            // test for these destination types, and ends in the final failure
                            // branch.
                            ObscuredByte obscured = (byte)convertingFrom[i].GetValue(stats);
                            convertingTo[j].SetValue(playerStats, obscured);
                        }

						// OBSCURED FLOAT
						else if (toFieldType == typeof(ObscuredFloat) &&
							fromFieldType == typeof(float))
						{
							ObscuredFloat obscured = (float)convertingFrom[i].GetValue(stats);
							convertingTo[j].SetValue(playerStats, obscured);
						}

                        // OBSCURED BOOL
                        else if (toFieldType == typeof(ObscuredBool) &&
                            fromFieldType == typeof(bool))
                        {
                            ObscuredBool obscured = (bool)convertingFrom[i].GetValue(stats);
                            convertingTo[j].SetValue(playerStats, obscured);
                        }

                        // OBSCURED STRING
                        else if (toFieldType == typeof(ObscuredString) &&
                            fromFieldType == typeof(string))
                        {

                            // A null source string leaves the destination at its constructed
                            // value, and this is not treated as a failure.
                            object obj = convertingFrom[i].GetValue(stats);
                            if(obj != null)
                            {
                                ObscuredString obscured = (string)obj;
                                convertingTo[j].SetValue(playerStats, obscured);
                            }
                        }
                        // DECRYPTIONS 
                        // Note: We need to do this last
                        // DECRYPTION INT
                        else if (toFieldType == typeof(int))
                        {
                            // Any pair whose destination is int ends up here. A source other than
                            // the two obscured types below leaves obj at 0, which is still written
                            // and not reported; the uint, ushort and short branches behave the
                            // same way.
                            int obj = 0;

                            // DECRYPT FROM UINT
                            if (fromFieldType == typeof(ObscuredUInt))
                            {
                                ObscuredUInt obscured = (ObscuredUInt)convertingFrom[i].GetValue(stats);
                                // GetDecrypted on ObscuredUInt yields a uint, so a value above
                                // int.MaxValue comes out negative here.
                                obj = (int)obscured.GetDecrypted();
                            }
                            // DECRYPT FROM INT
                            else if(fromFieldType == typeof(ObscuredInt))
                            {
                                ObscuredInt obscured = (ObscuredInt)convertingFrom[i].GetValue(stats);
                                obj = (int)obscured.GetDecrypted();
                            }

                            convertingTo[j].SetValue(playerStats, obj);
                        }
                        // DECRYPTION UINT
                        else if (toFieldType == typeof(uint))
                        {
                            uint obj = 0;

                            // DECRYPT FROM UINT
                            if (fromFieldType == typeof(ObscuredUInt))
                            {
                                ObscuredUInt obscured = (ObscuredUInt)convertingFrom[i].GetValue(stats);
                                obj = (uint)obscured.GetDecrypted();
                            }
                            // DECRYPT FROM INT
                            else if (fromFieldType == typeof(ObscuredInt))
                            {
                                ObscuredInt obscured = (ObscuredInt)convertingFrom[i].GetValue(stats);
                                // A negative decrypted int becomes a large uint, e.g. -1 gives
                                // 4294967295.
                                obj = (uint)obscured.GetDecrypted();
                            }

                            convertingTo[j].SetValue(playerStats, obj);
                        }

                        // DECRYPTION USHORT
                        else if (toFieldType == typeof(ushort))
                        {
                            ushort obj = 0;

                            // DECRYPT FROM USHORT
                            if (fromFieldType == typeof(ObscuredUShort))
                            {
                                ObscuredUShort obscured = (ObscuredUShort)convertingFrom[i].GetValue(stats);
                                obj = (ushort)obscured.GetDecrypted();
                            }
                            // DECRYPT FROM SHORT
                            else if (fromFieldType == typeof(ObscuredShort))
                            {
                                ObscuredShort obscured = (ObscuredShort)convertingFrom[i].GetValue(stats);
                                // A value of -1 stored as ObscuredShort becomes 65535 here.
                                obj = (ushort)obscured.GetDecrypted();
                            }

                            convertingTo[j].SetValue(playerStats, obj);
                        }
                        // DECRYPTION SHORT
                        else if (toFieldType == typeof(short))
                        {
                            short obj = 0;

                            // DECRYPT FROM SHORT
                            if (fromFieldType == typeof(ObscuredShort))
                            {
                                ObscuredShort obscured = (ObscuredShort)convertingFrom[i].GetValue(stats);
                                obj = (short)obscured.GetDecrypted();
                            }
                            // DECRYPT FROM USHORT
                            else if (fromFieldType == typeof(ObscuredUShort))
                            {
                                ObscuredUShort obscured = (ObscuredUShort)convertingFrom[i].GetValue(stats);
                                obj = (short)obscured.GetDecrypted();
                            }

                            convertingTo[j].SetValue(playerStats, obj);
                        }

                        // DECRYPTION BYTE
                        else if (toFieldType == typeof(byte) &&
                            fromFieldType == typeof(ObscuredByte))
                        {
                            ObscuredByte obscured = (ObscuredByte)convertingFrom[i].GetValue(stats);
                            byte obj = obscured.GetDecrypted();
                            convertingTo[j].SetValue(playerStats, obj);
                        }

						// DECRYPTION FLOAT
						else if (toFieldType == typeof(float) &&
							fromFieldType == typeof(ObscuredFloat))
						{
							ObscuredFloat obscured = (ObscuredFloat)convertingFrom[i].GetValue(stats);
							float obj = obscured.GetDecrypted();
							convertingTo[j].SetValue(playerStats, obj);
						}

                        // DECRYPTION BOOL
                        else if (toFieldType == typeof(bool) &&
                            fromFieldType == typeof(ObscuredBool))
                        {
                            ObscuredBool obscured = (ObscuredBool)convertingFrom[i].GetValue(stats);
                            bool obj = obscured.GetDecrypted();
                            convertingTo[j].SetValue(playerStats, obj);
                        }

                        // DECRYPTION STRING
                        else if (toFieldType == typeof(string) &&
                            fromFieldType == typeof(ObscuredString))
                        {
                            object obj = convertingFrom[i].GetValue(stats);
                            if (obj != null)
                            {
                                // A null source is skipped, just as in the branch that turns a
                                // string into an ObscuredString.
                                string obscured = ((ObscuredString)obj).GetDecrypted();
                                convertingTo[j].SetValue(playerStats, obscured);
                            }
                        }
                        else
                        {
                            // Every matched name whose type pair has no branch lands here. The
                            // message goes to the Unity console with rich-text bold tags around
                            // the field name and both types.
                            convertedSuccessfuly = false;
                            Debug.Log("Could NOT convert <b>" + convertingTo[j].Name + "</b> to it's new type: <b>" + convertingTo[j].FieldType.ToString() +
                                "</b> from old type: <b>" + convertingFrom[i].FieldType.ToString() + "</b>");
                        }
                    }
                
                    // Stops scanning destinations after the first name match, so each source field
                    // is written into at most one destination field.
                    break;
                }
            }
        }

        // A field could not be converted
        if (!convertedSuccessfuly)
        {
            // Returns null even when most fields were copied. Callers get either an object in
            // which every matched name found a branch, or nothing.
            return null;
        }

        return playerStats;
    }

    // This is here for future when they want to store classes as separate keys this must work field by field instead of object by object
    private T CopyComponent<T>(T original, GameObject destination) where T : Component
    {
        // Uses the runtime type of original, so a subclass instance is copied as that subclass.
        // The cast back to T holds because that type derives from T.
        System.Type type = original.GetType();
        T copy = destination.GetComponent(type) as T;
        // Unity's bool conversion treats a missing or destroyed component as false, so an existing
        // component of the type is reused and otherwise one is added.
        if (!copy) 
        {
            copy = destination.AddComponent(type) as T;
        }

        // GetFields with no flags returns public fields, both instance and static. Statics are
        // skipped below because they belong to the type, not to the component.
        System.Reflection.FieldInfo[] fields = type.GetFields();

        foreach (System.Reflection.FieldInfo field in fields)
        {
            if (field.IsStatic) continue;
            field.SetValue(copy, field.GetValue(original));
        }

        // Properties are likewise public. Those that cannot be written are skipped, and name is
        // excluded so the destination GameObject keeps its own name.
        System.Reflection.PropertyInfo[] properties = type.GetProperties();

        foreach (System.Reflection.PropertyInfo prop in properties)
        {
            if (!prop.CanWrite || !prop.CanWrite || prop.Name == "name") continue;
            // Each value is read through the getter on original and written through the setter on
            // copy, so any side effects of those accessors run.
            prop.SetValue(copy, prop.GetValue(original, null), null);
        }       

        return copy;
    }
}
