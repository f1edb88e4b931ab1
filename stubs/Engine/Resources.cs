// Stand-in for Unity's UnityEngine.Resources: loads assets by path (without extension) from the folder
// Engine.ResourcesPath (the build's Resources/ folder). Loaded assets are cached templates; a prefab template
// is not live (no messages) and Object.Instantiate makes a live copy of it.
//
// Files (the extension decides; when several files share the path, the first of this order that has the
// asked type wins; names are matched exactly, else ignoring case; .meta files are ignored):
//   .prefab           GameObject prefab, JSON (below)
//   .asset            ScriptableObject, JSON: { "type": "ClassName", "<field>": value, ... }
//   .png .jpg         Sprite named after the file (no pixels are kept)
//   .wav .ogg .mp3    AudioClip named after the file
//   anything else     TextAsset with the file's text (.txt, .json, .csv, .bytes, no extension, ...)
//
// Prefab JSON, one object per GameObject:
//   { "name": "Root", "active": true, "tag": "ring",
//     "components": [ { "type": "RectTransform" },
//                     { "type": "SaveMeDialog", "count": 3, "img": "@Panel/Img", "icon": "UI/Skin/meteor" },
//                     { "type": "Button", "onClick": [ "@ StartController.OnClickStart" ] } ],
//     "children": [ { "name": "Panel", "children": [ { "name": "Img", "components": [ { "type": "Image" } ] } ] } ] }
//   - name defaults to the file name for the root, "GameObject" below it; active defaults to true; tag to
//     "Untagged". Every GameObject has a Transform; "RectTransform" turns it into a RectTransform.
//   - "type": a class deriving from Component, by short name (the first found over all loaded assemblies)
//     or full name (namespace.Class, nested classes with '.' or '+').
//   - Every other key of a component sets the field or property of that name: a public field or property
//     with a setter, or a non-public field marked [SerializeField], on the class or its bases.
//   - Values: numbers, booleans, strings, null; enums by name or number; Color [r,g,b(,a)] (a = 1),
//     Color32 [r,g,b,a] (0..255), Vector2 [x,y], Vector3 [x,y(,z)]; a JSON array for T[] / List<T>; a JSON
//     object for a plain class or struct (its fields set by the same rules).
//   - A string "@path" into a GameObject / Transform / Component field is a reference inside the same prefab:
//     the path of names from the prefab root, "a/b" ("@" alone = the root). A GameObject field gets the
//     object, a Transform field its transform, another Component type GetComponent of that type. References
//     are resolved after the whole tree is built; Instantiate points them at the copy.
//   - Any other string into a field of a UnityEngine.Object type is a Resources path, loaded with the field's
//     type (a Component type loads a prefab and takes that component of its root).
//   - A UnityEvent field (Button.onClick) takes an array of persistent calls "@path Component.Method": on
//     Invoke, the method (no parameters) of that component (short or full class name) of the object at path
//     is called; on an instantiated copy, the copy's object. "@path Component.Method(@argpath)" calls a
//     method taking one GameObject with the object at argpath (Unity's object argument).
// ScriptableObject assets set their fields by the same rules ("@" references do not apply).
// Errors (unknown type, field, path, bad JSON) are printed to stderr as one line each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] ExtensionOrder = { ".prefab", ".asset", ".png", ".jpg", ".wav", ".ogg", ".mp3" };
        // Loaded assets by full file path (null: the file could not be read).
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (string file in FindFiles(path))
            {
                Object asset = AsType(LoadFile(file), systemTypeInstance);
                if (!Object.IsNull(asset))
                {
                    return asset;
                }
            }
            return null;
        }

        // Every asset of type T in the folder and its subfolders, in path order.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string dir = FindDirectory(path);
            if (dir == null)
            {
                return found.ToArray();
            }
            List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                T asset = AsType(LoadFile(file), typeof(T)) as T;
                if (!Object.IsNull(asset))
                {
                    found.Add(asset);
                }
            }
            return found.ToArray();
        }

        // Done at once; the cached templates stay.
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }

        internal static void ClearCache()
        {
            s_Cache.Clear();
        }

        private static Object AsType(Object asset, Type type)
        {
            if (Object.IsNull(asset))
            {
                return null;
            }
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            GameObject go = asset as GameObject;
            if ((object)go != null && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponentOfType(type);
            }
            return null;
        }

        // The files at that path (any extension), in ExtensionOrder, then the text files.
        private static List<string> FindFiles(string path)
        {
            List<string> files = new List<string>();
            if (string.IsNullOrEmpty(path))
            {
                return files;
            }
            path = path.Replace('\\', '/').Trim('/');
            int slash = path.LastIndexOf('/');
            string dir = FindDirectory(slash < 0 ? "" : path.Substring(0, slash));
            if (dir == null)
            {
                return files;
            }
            string baseName = path.Substring(slash + 1);
            foreach (StringComparison comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                foreach (string file in Directory.GetFiles(dir))
                {
                    string fileName = Path.GetFileName(file);
                    if (fileName.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    if (string.Equals(fileName, baseName, comparison)
                        || string.Equals(Path.GetFileNameWithoutExtension(fileName), baseName, comparison))
                    {
                        files.Add(file);
                    }
                }
                if (files.Count > 0)
                {
                    break;
                }
            }
            files.Sort((a, b) => Rank(a).CompareTo(Rank(b)) != 0 ? Rank(a).CompareTo(Rank(b)) : string.CompareOrdinal(a, b));
            return files;
        }

        private static int Rank(string file)
        {
            int i = Array.IndexOf(ExtensionOrder, Path.GetExtension(file).ToLowerInvariant());
            return i < 0 ? ExtensionOrder.Length : i;
        }

        // The folder under ResourcesPath, matched exactly, else ignoring case; null when missing.
        private static string FindDirectory(string relative)
        {
            string dir = Engine.ResourcesPath;
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string part in relative.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string next = Path.Combine(dir, part);
                if (!Directory.Exists(next))
                {
                    next = null;
                    foreach (string sub in Directory.GetDirectories(dir))
                    {
                        if (string.Equals(Path.GetFileName(sub), part, StringComparison.OrdinalIgnoreCase))
                        {
                            next = sub;
                            break;
                        }
                    }
                    if (next == null)
                    {
                        return null;
                    }
                }
                dir = next;
            }
            return dir;
        }

        private static Object LoadFile(string file)
        {
            Object asset;
            if (s_Cache.TryGetValue(file, out asset))
            {
                return asset;
            }
            string name = Path.GetFileNameWithoutExtension(file);
            try
            {
                switch (Path.GetExtension(file).ToLowerInvariant())
                {
                    case ".prefab":
                        asset = AssetReader.ReadPrefab(file, name);
                        break;
                    case ".asset":
                        asset = AssetReader.ReadScriptableObject(file, name);
                        break;
                    case ".png":
                    case ".jpg":
                        asset = new Sprite();
                        break;
                    case ".wav":
                    case ".ogg":
                    case ".mp3":
                        asset = new AudioClip();
                        break;
                    default:
                        asset = new TextAsset(File.ReadAllText(file));
                        break;
                }
                if (!Object.IsNull(asset) && !(asset is GameObject))
                {
                    asset.name = name;
                }
            }
            catch (Exception e)
            {
                Engine.Warn("Resources: " + file + ": " + e.Message.Replace('\n', ' '));
                asset = null;
            }
            s_Cache[file] = asset;
            return asset;
        }
    }

    // Reads the JSON of prefabs and ScriptableObject assets (format: see the top of this file).
    internal static class AssetReader
    {
        private sealed class Context
        {
            internal string file;
            // The prefab root; null for a ScriptableObject asset.
            internal GameObject root;
        }

        private static readonly JsonDocumentOptions Options = new JsonDocumentOptions
        {
            CommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true
        };

        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        private static bool s_ForcedLoad;

        internal static GameObject ReadPrefab(string file, string assetName)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), Options))
            {
                Context ctx = new Context { file = file };
                List<KeyValuePair<Component, JsonElement>> pending = new List<KeyValuePair<Component, JsonElement>>();
                ctx.root = BuildObject(doc.RootElement, null, assetName, pending, ctx);
                foreach (KeyValuePair<Component, JsonElement> pair in pending)
                {
                    foreach (JsonProperty p in pair.Value.EnumerateObject())
                    {
                        if (p.Name != "type")
                        {
                            SetMember(pair.Key, p.Name, p.Value, ctx);
                        }
                    }
                }
                return ctx.root;
            }
        }

        internal static ScriptableObject ReadScriptableObject(string file, string assetName)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), Options))
            {
                Context ctx = new Context { file = file };
                JsonElement typeName;
                if (doc.RootElement.ValueKind != JsonValueKind.Object || !doc.RootElement.TryGetProperty("type", out typeName))
                {
                    throw new FormatException("no \"type\"");
                }
                Type type = FindType(typeName.GetString(), typeof(ScriptableObject));
                if (type == null)
                {
                    throw new FormatException("no ScriptableObject class " + typeName.GetString());
                }
                ScriptableObject asset = ScriptableObject.CreateInstance(type);
                asset.name = assetName;
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    if (p.Name != "type")
                    {
                        SetMember(asset, p.Name, p.Value, ctx);
                    }
                }
                return asset;
            }
        }

        private static GameObject BuildObject(JsonElement node, GameObject parent, string defaultName,
            List<KeyValuePair<Component, JsonElement>> pending, Context ctx)
        {
            JsonElement value;
            string name = node.TryGetProperty("name", out value) ? value.GetString() : defaultName;
            GameObject go = new GameObject(name, false);
            if ((object)parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            foreach (JsonProperty p in node.EnumerateObject())
            {
                switch (p.Name)
                {
                    case "name":
                        break;
                    case "active":
                        go.activeSelfValue = p.Value.GetBoolean();
                        break;
                    case "tag":
                        go.tag = p.Value.GetString();
                        break;
                    case "components":
                        foreach (JsonElement c in p.Value.EnumerateArray())
                        {
                            AddComponent(go, c, pending, ctx);
                        }
                        break;
                    case "children":
                        foreach (JsonElement child in p.Value.EnumerateArray())
                        {
                            BuildObject(child, go, "GameObject", pending, ctx);
                        }
                        break;
                    default:
                        Error(ctx, "unknown key \"" + p.Name + "\" on " + name);
                        break;
                }
            }
            return go;
        }

        private static void AddComponent(GameObject go, JsonElement node, List<KeyValuePair<Component, JsonElement>> pending,
            Context ctx)
        {
            JsonElement typeName;
            if (!node.TryGetProperty("type", out typeName))
            {
                Error(ctx, "a component of " + go.name + " has no \"type\"");
                return;
            }
            Type type = FindType(typeName.GetString(), typeof(Component));
            if (type == null)
            {
                Error(ctx, "no component class " + typeName.GetString());
                return;
            }
            pending.Add(new KeyValuePair<Component, JsonElement>(go.AddComponent(type), node));
        }

        // ---- fields ----

        private static void SetMember(object target, string key, JsonElement value, Context ctx)
        {
            FieldInfo field;
            PropertyInfo property;
            if (!FindMember(target.GetType(), key, out field, out property))
            {
                Error(ctx, target.GetType().Name + " has no field \"" + key + "\"");
                return;
            }
            Type type = field != null ? field.FieldType : property.PropertyType;
            try
            {
                if (typeof(UnityEvent).IsAssignableFrom(type))
                {
                    UnityEvent e = (UnityEvent)(field != null ? field.GetValue(target) : property.GetValue(target));
                    if (e == null)
                    {
                        e = (UnityEvent)Activator.CreateInstance(type, true);
                        Assign(target, field, property, e);
                    }
                    foreach (JsonElement call in value.EnumerateArray())
                    {
                        AddPersistentCall(e, call.GetString(), ctx);
                    }
                    return;
                }
                Assign(target, field, property, Convert(value, type, ctx));
            }
            catch (Exception e)
            {
                Error(ctx, target.GetType().Name + "." + key + ": " + e.Message.Replace('\n', ' '));
            }
        }

        private static void Assign(object target, FieldInfo field, PropertyInfo property, object value)
        {
            if (field != null)
            {
                field.SetValue(target, value);
            }
            else
            {
                property.SetValue(target, value);
            }
        }

        private static bool FindMember(Type type, string key, out FieldInfo field, out PropertyInfo property)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                field = t.GetField(key, flags);
                if (field != null && (field.IsPublic || field.IsDefined(typeof(SerializeField), true)))
                {
                    property = null;
                    return true;
                }
                property = t.GetProperty(key, flags);
                if (property != null && property.GetIndexParameters().Length == 0 && property.GetMethod != null
                    && property.GetMethod.IsPublic && property.SetMethod != null)
                {
                    field = null;
                    return true;
                }
            }
            field = null;
            property = null;
            return false;
        }

        // "@path Component.Method" or "@path Component.Method(@argpath)"
        private static void AddPersistentCall(UnityEvent e, string call, Context ctx)
        {
            call = call.Trim();
            GameObject argument = null;
            int open = call.IndexOf("(@", StringComparison.Ordinal);
            if (open >= 0 && call.EndsWith(")", StringComparison.Ordinal))
            {
                argument = FindInPrefab(call.Substring(open + 2, call.Length - open - 3).Trim(), ctx);
                call = call.Substring(0, open);
            }
            int space = call.LastIndexOf(' ');
            int dot = call.LastIndexOf('.');
            if (!call.StartsWith("@") || space < 0 || dot < space)
            {
                throw new FormatException("persistent call \"" + call + "\" is not \"@path Component.Method\"");
            }
            GameObject target = FindInPrefab(call.Substring(1, space - 1).Trim(), ctx);
            e.AddPersistentCall(target, call.Substring(space + 1, dot - space - 1), call.Substring(dot + 1), argument);
        }

        private static GameObject FindInPrefab(string path, Context ctx)
        {
            if (ctx.root == null)
            {
                throw new FormatException("\"@" + path + "\": references work in prefabs only");
            }
            if (path.Length == 0)
            {
                return ctx.root;
            }
            Transform t = ctx.root.transform.Find(path);
            if ((object)t == null)
            {
                throw new FormatException("no object \"" + path + "\" in the prefab");
            }
            return t.gameObject;
        }

        private static object Convert(JsonElement v, Type type, Context ctx)
        {
            if (v.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            }
            if (type == typeof(bool))
            {
                return v.ValueKind == JsonValueKind.String ? bool.Parse(v.GetString()) : v.GetBoolean();
            }
            if (type.IsEnum)
            {
                return v.ValueKind == JsonValueKind.String
                    ? Enum.Parse(type, v.GetString(), true)
                    : Enum.ToObject(type, v.GetInt64());
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                double d = v.ValueKind == JsonValueKind.String
                    ? double.Parse(v.GetString(), CultureInfo.InvariantCulture)
                    : v.GetDouble();
                bool integral = type != typeof(float) && type != typeof(double) && type != typeof(decimal);
                return System.Convert.ChangeType(integral ? Math.Round(d) : d, type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(Vector2))
            {
                float[] a = Floats(v, 2, 2);
                return new Vector2(a[0], a[1]);
            }
            if (type == typeof(Vector3))
            {
                float[] a = Floats(v, 2, 3);
                return new Vector3(a[0], a[1], a.Length > 2 ? a[2] : 0f);
            }
            if (type == typeof(Color))
            {
                float[] a = Floats(v, 3, 4);
                return new Color(a[0], a[1], a[2], a.Length > 3 ? a[3] : 1f);
            }
            if (type == typeof(Color32))
            {
                float[] a = Floats(v, 4, 4);
                return new Color32((byte)a[0], (byte)a[1], (byte)a[2], (byte)a[3]);
            }
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                Array array = Array.CreateInstance(elementType, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in v.EnumerateArray())
                {
                    array.SetValue(Convert(item, elementType, ctx), i++);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elementType = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in v.EnumerateArray())
                {
                    list.Add(Convert(item, elementType, ctx));
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return ObjectReference(v.GetString(), type, ctx);
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                object instance = Activator.CreateInstance(type, true);
                foreach (JsonProperty p in v.EnumerateObject())
                {
                    SetMember(instance, p.Name, p.Value, ctx);
                }
                return instance;
            }
            throw new FormatException("cannot make a " + type.Name + " of " + v.GetRawText());
        }

        private static float[] Floats(JsonElement v, int min, int max)
        {
            int n = v.GetArrayLength();
            if (n < min || n > max)
            {
                throw new FormatException("expected " + min + (max > min ? ".." + max : "") + " numbers, not " + v.GetRawText());
            }
            float[] a = new float[n];
            int i = 0;
            foreach (JsonElement item in v.EnumerateArray())
            {
                a[i++] = (float)item.GetDouble();
            }
            return a;
        }

        // "@path" inside the prefab, else a Resources path.
        private static Object ObjectReference(string s, Type type, Context ctx)
        {
            if (s.StartsWith("@"))
            {
                GameObject go = FindInPrefab(s.Substring(1).Trim(), ctx);
                if (type.IsAssignableFrom(typeof(GameObject)))
                {
                    return go;
                }
                Component c = go.GetComponentOfType(type);
                if ((object)c == null)
                {
                    throw new FormatException("no " + type.Name + " on \"" + s + "\"");
                }
                return c;
            }
            Object asset = Resources.Load(s, type);
            if ((object)asset == null)
            {
                throw new FormatException("no " + type.Name + " at Resources path \"" + s + "\"");
            }
            return asset;
        }

        // ---- types ----

        // A class deriving from baseType by short or full name, over all loaded assemblies; when none is found
        // the assemblies referenced by the entry assembly and those beside the program are loaded first.
        internal static Type FindType(string name, Type baseType)
        {
            Type found;
            if (s_Types.TryGetValue(name, out found) && baseType.IsAssignableFrom(found))
            {
                return found;
            }
            found = Search(name, baseType);
            if (found == null && !s_ForcedLoad)
            {
                s_ForcedLoad = true;
                LoadMoreAssemblies();
                found = Search(name, baseType);
            }
            if (found != null)
            {
                s_Types[name] = found;
            }
            return found;
        }

        private static Type Search(string name, Type baseType)
        {
            Type shortMatch = null;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Type t in TypesOf(assembly))
                {
                    if (t.IsAbstract || t.ContainsGenericParameters || !baseType.IsAssignableFrom(t))
                    {
                        continue;
                    }
                    if (t.FullName == name || t.FullName.Replace('+', '.') == name)
                    {
                        return t;
                    }
                    if (shortMatch == null && t.Name == name)
                    {
                        shortMatch = t;
                    }
                }
            }
            return shortMatch;
        }

        private static Type[] TypesOf(Assembly assembly)
        {
            if (assembly.IsDynamic)
            {
                return Type.EmptyTypes;
            }
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return Array.FindAll(e.Types, t => t != null);
            }
            catch (Exception)
            {
                return Type.EmptyTypes;
            }
        }

        private static void LoadMoreAssemblies()
        {
            HashSet<string> loaded = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                loaded.Add(a.GetName().Name);
            }
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null)
            {
                foreach (AssemblyName reference in entry.GetReferencedAssemblies())
                {
                    TryLoad(reference, loaded);
                }
            }
            string[] dlls;
            try
            {
                dlls = Directory.GetFiles(AppContext.BaseDirectory, "*.dll");
            }
            catch (Exception)
            {
                return;
            }
            foreach (string dll in dlls)
            {
                string simple = Path.GetFileNameWithoutExtension(dll);
                if (simple.StartsWith("System.") || simple.StartsWith("Microsoft."))
                {
                    continue;
                }
                try
                {
                    TryLoad(AssemblyName.GetAssemblyName(dll), loaded);
                }
                catch (Exception)
                {
                }
            }
        }

        private static void TryLoad(AssemblyName name, HashSet<string> loaded)
        {
            if (loaded.Contains(name.Name))
            {
                return;
            }
            loaded.Add(name.Name);
            try
            {
                Assembly.Load(name);
            }
            catch (Exception)
            {
            }
        }

        private static void Error(Context ctx, string message)
        {
            Engine.Warn("Resources: " + Path.GetFileName(ctx.file) + ": " + message);
        }
    }
}
