using System;
using System.Windows;
using System.Windows.Controls;

namespace WpfMazeGenerator
{
    /// <summary>
    /// Returns an AbstractMazeShape object according to the string
    /// provided
    /// </summary>
    public class MazeShapeFactory
    {
        /// <summary>
        /// Maps a shape enum value to the class named MazeShape{value} by reflection, so a new
        /// shape needs only a correctly named class with a (MazeModel, double, double) constructor.
        /// If no such type exists, the generic shape is returned.
        /// </summary>
        public static AbstractMazeShape Create(MazeShapeEnum flavor,
            MazeModel M, double Width, double Height)
        {
            string SubTypeName = Enum.GetName(typeof(MazeShapeEnum), flavor);

            // Try to locate the type corresponding to the flavor
            // requested.
            string BaseQualifiedName = "WpfMazeGenerator.MazeShape";
            // Type.GetType with a namespace-qualified name searches only the calling assembly and
            // mscorlib, so every subtype must live in this assembly under this namespace.
            Type TGuess = Type.GetType(BaseQualifiedName + SubTypeName);

            // If flavor doesn't correspond to a known subtype, return the
            // generic one.
            if (null == TGuess)
            {
                return new UnspecializedMazeShape(SubTypeName, M, Width, Height);
            }
            else
            {
                object[] args = { M, Width, Height };
                // The argument order must match the subclass constructor exactly. A mismatch makes
                // CreateInstance throw rather than return null.
                object instance = Activator.CreateInstance(TGuess, args);
                // A type found by name that does not derive from AbstractMazeShape yields null
                // here, not an exception.
                return instance as AbstractMazeShape;
            }
        }
    }
}
