/*
 * A Json.NET contract resolver that gives properties only to the type named AGPProject. For every
 * other type, the base property list is replaced by an empty one, so objects of those types
 * serialize with no members.
 */
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DORLERO
{
    public class ProjectContractResolver : DefaultContractResolver
    {

        public ProjectContractResolver()
        {
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            IList<JsonProperty> props = base.CreateProperties(type, memberSerialization);
            // Only the simple type name is compared, not the namespace, so any type named
            // AGPProject keeps its properties.
            if (type.Name != "AGPProject") props = props.Where(p => false).ToList(); // Just return empty list
            return props;
        }
    }
}
