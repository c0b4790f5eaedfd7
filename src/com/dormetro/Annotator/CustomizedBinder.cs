/*
 * Rewrites stored type and assembly names to the com.dormetro.annotator names, resolves them, and
 * lets deserialization go ahead only for a fixed set of drawing, undo and GDI+ value types,
 * reached through any nesting of arrays and List<T>.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using iwb;

namespace com.dormetro.annotator
{
    /// <summary>
    /// Binds only the types an .iwa file holds (and lists and arrays of them); any other type in the file is refused.
    /// </summary>
    sealed class CustomizedBinder : SerializationBinder
    {
        /// <summary>
        /// The whitelist itself. A type not listed here, even one from this assembly, makes
        /// BindToType throw.
        /// </summary>
        static readonly Type[] iwaTypes = { typeof(Hashtable), typeof(DrawActionSet), typeof(DrawAction), typeof(IWBShape_Serializable),
            typeof(GraphicsPathData), typeof(PenData), typeof(SolidBrushData), typeof(UndoRedoAction), typeof(DRAWING_MODE), typeof(PAINT_MODE),
            typeof(DRAW_SIZE_TYPE), typeof(BACKGROUND_TYPE), typeof(Bitmap), typeof(Color), typeof(Point), typeof(PointF), typeof(FillMode), typeof(PenAlignment) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Replace is case-sensitive, so "Annotator.DrawAction" becomes
            // "com.dormetro.annotator.DrawAction", while names already in lowercase "annotator"
            // stay unchanged.
            typeName = typeName.Replace("Annotator", "com.dormetro.annotator");
            assemblyName = assemblyName.Replace("Annotator", "com.dormetro.annotator");
            // Type.GetType gives null for a name it cannot resolve, and null is not in the list,
            // so such names are also refused.
            Type type = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
            if (!isIwaType(type))
                throw new SerializationException("Not a type of an .iwa file: " + typeName);
            return type;
        }

        /// <summary>
        /// Unwraps recursively; for example List&lt;DrawAction&gt;[] goes to List&lt;DrawAction&gt;
        /// and then to DrawAction, which is found.
        /// </summary>
        static bool isIwaType(Type type)
        {
            if (type != null && type.IsArray)
                return isIwaType(type.GetElementType());
            if (type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return isIwaType(type.GetGenericArguments()[0]);
            return Array.IndexOf(iwaTypes, type) >= 0;
        }
    }
}
