// Stand-in for the catalog's record library NetExamCDB.SharedDTO: names the LiteDB collection that holds a record type.
using System;
using System.Reflection;

namespace NetExamCDB.SharedDTO
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class CollectionNameAttribute : Attribute
    {
        public CollectionNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public static class AttributeUtil
    {
        /// <summary>
        /// The name given by the type's CollectionNameAttribute, else the type's own name.
        /// </summary>
        public static string GetCollectionName(Type type)
        {
            return type.GetCustomAttribute<CollectionNameAttribute>()?.Name ?? type.Name;
        }
    }
}
