/*
 * Stores any object in PlayerPrefs as Base64 text of its BinaryFormatter bytes, using one shared
 * static formatter. Save and Load must use the same key.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class PlayerPrefsSerializer
{
    public static BinaryFormatter bf = new BinaryFormatter();

        /// <summary>
        /// The object graph must be serializable by BinaryFormatter.
        /// </summary>
        public static void Save(string prefKey, object serializableObject)
        {
			MemoryStream m = new MemoryStream();
			bf.Serialize(m, serializableObject);
			string stringValue = Convert.ToBase64String(m.ToArray());
			PlayerPrefs.SetString(prefKey, stringValue);
        }

        public static object Load(string prefKey)
        {
            string stringValue = PlayerPrefs.GetString(prefKey, string.Empty);
            // A missing or empty key returns null without deserializing.
            if (stringValue == string.Empty)
            {
                return null;
            }

            MemoryStream m = new MemoryStream(Convert.FromBase64String(stringValue));
            return bf.Deserialize(m);
        }

        /// <summary>
        /// A missing key returns default(T), boxed because the return type is object.
        /// </summary>
        public static object Load<T>(string prefKey)
        {
			if(!PlayerPrefs.HasKey(prefKey)) 
				return default(T);
				
            string stringValue = PlayerPrefs.GetString(prefKey);
			MemoryStream m = new MemoryStream(Convert.FromBase64String(stringValue));
			return (T)bf.Deserialize(m);
        }
}
