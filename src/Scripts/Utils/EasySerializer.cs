/*
 * Saves and loads object graphs as files with BinaryFormatter, setting MONO_REFLECTION_SERIALIZER
 * before each use. Both directions attach a binder that resolves every stored type name against
 * the running assembly, whatever assembly name was recorded. Loading returns null when the file is
 * absent.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class EasySerializer {
    public static void SerializeObjectToFile(object serializableObject, string filePath) {
        SetEnvironmentVariables();

        // FileMode.Create overwrites any existing file.
        Stream fileStream = File.Open(filePath, FileMode.Create);
        BinaryFormatter serializer = new BinaryFormatter();
        serializer.Binder = new VersionDeserializationBinder();
        serializer.Serialize(fileStream, serializableObject);
        fileStream.Close();
    }

    public static object DeserializeObjectFromFile(string filePath) {
        if (!File.Exists(filePath))
            return null;

        SetEnvironmentVariables();

        Stream fileStream = null;
        try {
            fileStream = File.Open(filePath, FileMode.Open);
        }
        catch (FileNotFoundException) {
            return null;
        }

        BinaryFormatter deserializer = new BinaryFormatter();
        deserializer.Binder = new VersionDeserializationBinder();
        var result = deserializer.Deserialize(fileStream);
        fileStream.Close();
        return result;
    }

    private static void SetEnvironmentVariables() {
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
    }
}

public sealed class VersionDeserializationBinder : SerializationBinder {
    public override Type BindToType(string assemblyName, string typeName) {
        // Empty assembly or type names bind to null.
        if (!String.IsNullOrEmpty(assemblyName) && !String.IsNullOrEmpty(typeName)) {
            Type typeToDeserialize = null;

            // The recorded assembly name is discarded in favour of the executing assembly, and
            // Type.GetType returns null for a type not found there.
            assemblyName = Assembly.GetExecutingAssembly().FullName;
            typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
            return typeToDeserialize;
        }

        return null;
    }
}
