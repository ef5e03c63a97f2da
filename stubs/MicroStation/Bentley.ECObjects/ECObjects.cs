// Stand-in for MicroStation's Bentley.ECObjects.ECObjects: the EC primitive types.
using System;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects
{
    public static class ECObjects
    {
        public static readonly IECPrimitiveType StringType = new ECPrimitiveType("string", typeof(string));
        public static readonly IECPrimitiveType IntegerType = new ECPrimitiveType("int", typeof(int));
        public static readonly IECPrimitiveType DoubleType = new ECPrimitiveType("double", typeof(double));
        public static readonly IECPrimitiveType BooleanType = new ECPrimitiveType("boolean", typeof(bool));
        // any object here (the stand-in keeps values as they are given)
        public static readonly IECPrimitiveType BinaryType = new ECPrimitiveType("binary", typeof(byte[]));
    }

    internal sealed class ECPrimitiveType : IECPrimitiveType
    {
        internal ECPrimitiveType(string name, Type nativeCLRType)
        {
            Name = name;
            NativeCLRType = nativeCLRType;
        }

        public string Name { get; private set; }
        public Type NativeCLRType { get; private set; }
    }
}
