/*
 * Converts objects to and from GameSparks GSData by reflecting over their public fields.
 * ObjectToGSData writes a "type" entry holding the object's type name. It then writes each
 * non-null field not marked NonSerialized, recursing into class fields and into lists or arrays of
 * objects. GSDataToObject reads "type" back, creates an instance with a parameterless constructor
 * and fills each field whose name is present, recursing the same way. Round trips rely on every
 * nested object carrying its own "type" entry, which ObjectToGSData writes at each level.
 */
using GameSparks.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Game.Backend
{
    public static class GSSerializer
    {
        public static object GSDataToObject(GSData gsData)
        {
            // Type.GetType resolves the stored name, and Activator.CreateInstance needs that type
            // to have a public parameterless constructor.
            Type type = Type.GetType(gsData.GetString("type"));
            object obj = Activator.CreateInstance(type);

            FieldInfo[] fields = type.GetFields();
            foreach (FieldInfo field in fields)
            {
                if (field.IsNotSerialized)
                {
                    continue;
                }

                // Fields with no matching key keep whatever value the constructor gave them.
                if (!gsData.ContainsKey(field.Name))
                {
                    continue;
                }

                if (field.FieldType == typeof(string))
                {
                    field.SetValue(obj, gsData.GetString(field.Name));
                }
                else if (field.FieldType == typeof(int))
                {
                    field.SetValue(obj, (int)gsData.GetNumber(field.Name).Value);
                }
                else if (field.FieldType == typeof(float))
                {
                    field.SetValue(obj, gsData.GetFloat(field.Name).Value);
                }
                else if (field.FieldType == typeof(double))
                {
                    field.SetValue(obj, gsData.GetDouble(field.Name).Value);
                }
                else if (field.FieldType == typeof(bool))
                {
                    field.SetValue(obj, gsData.GetBoolean(field.Name));
                }
                else if (field.FieldType == typeof(DateTime))
                {
                    field.SetValue(obj, gsData.GetDate(field.Name));
                }
                else if (field.FieldType == typeof(List<string>) || field.FieldType == typeof(string[]))
                {
                    // For arrays the fetched list is copied with ToArray; list fields are assigned
                    // the list as returned.
                    field.SetValue(obj, (field.FieldType == typeof(List<string>) ? gsData.GetStringList(field.Name) : gsData.GetStringList(field.Name).ToArray()));
                }
                else if (field.FieldType == typeof(List<int>) || field.FieldType == typeof(int[]))
                {
                    field.SetValue(obj, (field.FieldType == typeof(List<int>) ? gsData.GetIntList(field.Name) : gsData.GetIntList(field.Name).ToArray()));
                }
                else if (field.FieldType == typeof(List<float>) || field.FieldType == typeof(float[]))
                {
                    field.SetValue(obj, (field.FieldType == typeof(List<float>) ? gsData.GetFloatList(field.Name) : gsData.GetFloatList(field.Name).ToArray()));
                }
                else if (field.FieldType.IsClass && !field.FieldType.IsGenericType && !field.FieldType.IsArray)
                {
                    field.SetValue(obj, GSDataToObject(gsData.GetGSData(field.Name)));
                }
                else if (!field.FieldType.IsArray && typeof(IList).IsAssignableFrom(field.FieldType))
                {
                    IList list = Activator.CreateInstance(field.FieldType) as IList;

                    var gsDataList = gsData.GetGSDataList(field.Name);
                    foreach (GSData item in gsDataList)
                    {
                        list.Add(GSDataToObject(item));
                    }
                    field.SetValue(obj, list);
                }
                else if (field.FieldType.IsArray)
                {
                    var gsDataList = gsData.GetGSDataList(field.Name);
                    var array = Array.CreateInstance(field.FieldType.GetElementType(), gsDataList.Count);
                    object[] objectList = new object[gsDataList.Count];
                    for (int i = 0; i < gsDataList.Count; i++)
                    {
                        objectList[i] = GSDataToObject(gsDataList[i]);
                    }

                    Array.Copy(objectList, array, objectList.Length);

                    field.SetValue(obj, array);
                }
            }
            return obj;
        }



        /// <summary>
        /// Every nested call adds its own type entry, so each level of the output can be
        /// deserialized on its own.
        /// </summary>
        public static GSRequestData ObjectToGSData(object obj)
        {
            GSRequestData gsData = new GSRequestData();
            // Add the type so it is easier to retrieve
            gsData.AddString("type", obj.GetType().ToString());


            FieldInfo[] fields = obj.GetType().GetFields();
            foreach (FieldInfo field in fields)
            {
                if (field.IsNotSerialized)
                {
                    continue;
                }

                // Null fields are skipped entirely, so on reading they keep their constructor
                // defaults.
                if (field.GetValue(obj) == null)
                {
                    continue;
                }

                if (field.FieldType == typeof(string))
                {
                    gsData.AddString(field.Name, field.GetValue(obj).ToString());
                }
                else if (field.FieldType == typeof(bool))
                {
                    // The value goes through ToString and back, so true becomes "True" and is
                    // parsed back to true.
                    gsData.AddBoolean(field.Name, bool.Parse(field.GetValue(obj).ToString()));
                }
                else if (field.FieldType == typeof(int))
                {
                    gsData.AddNumber(field.Name, Convert.ToInt32(field.GetValue(obj)));
                }
                else if (field.FieldType == typeof(DateTime))
                {
                    gsData.AddDate(field.Name, (DateTime)field.GetValue(obj));
                }
                else if (field.FieldType == typeof(float) || field.GetValue(obj).GetType() == typeof(double))
                {
                    gsData.AddNumber(field.Name, double.Parse(field.GetValue(obj).ToString()));
                }
                else if (field.FieldType == typeof(List<string>) || field.GetValue(obj).GetType() == typeof(string[]))
                {
                    gsData.AddStringList(field.Name, (field.FieldType == typeof(List<string>) ? field.GetValue(obj) as List<string> : new List<string>(field.GetValue(obj) as string[])));
                }
                else if (field.FieldType == typeof(List<int>) || field.GetValue(obj).GetType() == typeof(int[]))
                {
                    gsData.AddNumberList(field.Name, (field.FieldType == typeof(List<int>) ? field.GetValue(obj) as List<int> : new List<int>(field.GetValue(obj) as int[])));
                }
                else if (field.FieldType == typeof(List<float>) || field.GetValue(obj).GetType() == typeof(float[]))
                {
                    gsData.AddNumberList(field.Name, (field.FieldType == typeof(List<float>) ? field.GetValue(obj) as List<float> : new List<float>(field.GetValue(obj) as float[])));
                }
                else if (field.FieldType.IsClass && !field.FieldType.IsGenericType && !field.FieldType.IsArray)
                {
                    gsData.AddObject(field.Name, ObjectToGSData(field.GetValue(obj)));
                }
                else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>) || field.FieldType.IsArray)
                {
                    var list = new List<GSData>();
                    var objs = field.GetValue(obj) as IList;
                    foreach (var item in objs)
                    {
                        list.Add(ObjectToGSData(item));
                    }
                    gsData.AddObjectList(field.Name, list);
                }
            }

            return gsData;
        }
    }
}
