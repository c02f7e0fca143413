using System.Collections.Generic;
using UnityEngine;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

/* Static class for allowing the loading/saving of poem binary files */ 
public static class DataAccessLayer
{
    // Only lets the poem's own types through when reading a file
    private sealed class PoemBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Resolves the name from the file only after checking it against the allowed set;
            // anything else aborts loading with an exception.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type != null && IsAllowedType(type))
                return type;
            throw new SerializationException("Unexpected type in poem file: " + typeName);
        }

        /// <summary>
        /// Allows primitives, enums, strings, arrays and List&lt;&gt; of allowed types, and any
        /// type from the poem's own assembly.
        /// </summary>
        private static bool IsAllowedType(Type type)
        {
            if (type.IsArray)
                return IsAllowedType(type.GetElementType());
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                return true;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsAllowedType(type.GetGenericArguments()[0]);
            return type.Assembly == typeof(Poem).Assembly;
        }
    }

    public static void SavePoem(Poem poem)
    {
        try
        {
            // Get full path to current directory
            string path = Path.GetFullPath(".");

            BinaryFormatter bf = new BinaryFormatter();

            // The file name comes only from the title, so two poems whose titles clean to the same
            // name overwrite each other.
            using FileStream file = File.Create(path + "/" + PoemTitleToFilename(poem));
            Debug.Log("Saved to: " + path + "/" + PoemTitleToFilename(poem));
            bf.Serialize(file, poem);
            file.Close();
        }
        catch (Exception e)
        {
            // Failures are shown in the Info panel, not rethrown; callers cannot tell whether the
            // save worked.
            UIController.instance.SetInfoText(e.Message);
            UIController.instance.ShowPanel( UIController.Panels.Info, true);
        }
    }

    // Load poem binary file
    public static Poem LoadPoem(string filename)
    {
        string path = Path.GetFullPath(".");
        try
        {
            if (File.Exists(path + "/" + filename))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new PoemBinder();
                using FileStream file = File.Open(path + "/" + filename, FileMode.Open);
                Poem poem = (Poem)bf.Deserialize(file);
                file.Close();
                return poem;
            }
        }
        catch(Exception e)
        {
            UIController.instance.SetInfoText(e.Message);
            UIController.instance.ShowPanel(UIController.Panels.Info, true);
        }

        // Returns null when the file is missing or unreadable; callers must check for it.
        return null;
    }

    // Converts the Poem title to a valid filename
    public static string PoemTitleToFilename(Poem poem) {
        // Example: "My Poem?" becomes "my_poem.3dpff" on systems where ? is invalid. An empty
        // title gives just ".3dpff".
        string filename = poem.title;

        // Remove invalid chars
        foreach (char c in Path.GetInvalidFileNameChars())
        {
            filename = filename.Replace(string.Empty + c, string.Empty);
        }

        filename = filename.Replace(" ", "_");
        filename = filename.ToLower();
        filename += ".3dpff";
        return filename;
    }

    // Returns a string list with all the files in the current directory
    public static List<string> GetSavedPoems() {
        try
        {
            List<string> files = new List<string>();
            string path = Path.GetFullPath(".");
            DirectoryInfo dir = new DirectoryInfo(path);
            FileInfo[] info = dir.GetFiles();
            foreach (FileInfo f in info)
            {
                // Matches the extension anywhere in the name, not only at the end.
                if (f.Name.Contains(".3dpff"))
                    files.Add(f.Name);
            }
            return files;
        }
        catch (Exception e)
        {
            UIController.instance.SetInfoText(e.Message);
            UIController.instance.ShowPanel(UIController.Panels.Info, true);
            return new List<string>();
        }
    }
}
