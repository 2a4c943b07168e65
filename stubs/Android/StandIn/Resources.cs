// Stand-in for the Android resource system: ids come from the app's Resource classes (the
// designer files), layouts and values from its Resources folder copied next to the program.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.StandIn
{
    public static class Resources
    {
        public static string GetName(string kind, int id)
        {
            foreach (var type in ResourceClasses(kind))
            {
                var field = type.GetFields(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id);
                if (field != null)
                    return field.Name;
            }
            throw new Content.Res.Resources.NotFoundException($"{kind} ID #0x{id:x}");
        }

        public static int GetId(string kind, string name)
        {
            foreach (var type in ResourceClasses(kind))
            {
                var field = type.GetField(name, BindingFlags.Public | BindingFlags.Static);
                if (field != null)
                    return (int)field.GetValue(null);
            }
            throw new Content.Res.Resources.NotFoundException($"{kind} {name}");
        }

        public static string GetFile(string folder, string fileName)
        {
            return Path.Combine(AppContext.BaseDirectory, "Resources", folder, fileName);
        }

        /// <summary>
        /// The colour of that name in values/*.xml, "#RRGGBB" or "#AARRGGBB".
        /// </summary>
        public static int GetColor(int id)
        {
            var name = GetName("Color", id);
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "values"), "*.xml"))
            {
                var color = XDocument.Load(file).Root.Elements("color").FirstOrDefault(e => (string)e.Attribute("name") == name);
                if (color == null)
                    continue;
                var hex = color.Value.Trim().TrimStart('#');
                var argb = Convert.ToUInt32(hex, 16);
                // Only a six-digit value gets an opaque alpha here, so "#F00" or "#8F00" is read
                // as the bare number 0xF00 or 0x8F00, and a reference such as "@color/x" throws a
                // FormatException; Android instead expands #RGB and #ARGB and resolves references.
                return unchecked((int)(hex.Length == 6 ? 0xFF000000 | argb : argb));
            }
            throw new Content.Res.Resources.NotFoundException("Color " + name);
        }

        static System.Collections.Generic.IEnumerable<Type> ResourceClasses(string kind)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(Types)
                .Where(t => t != null && t.Name == "Resource" && t.DeclaringType == null && t != typeof(Android.Resource))
                .Select(t => t.GetNestedType(kind))
                .Where(t => t != null);
        }

        static Type[] Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types;
            }
        }
    }
}
