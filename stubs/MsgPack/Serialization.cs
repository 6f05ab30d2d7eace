// Stands in for MsgPack.Cli (namespace MsgPack.Serialization), which no registry serves here.
// Only the members the game calls: an object is packed as a MsgPack array of its
// [MessagePackMember(i)] properties (inherited ones included) in index order, and unpacked back.
// The encoding itself is done by the MessagePack package (MessagePackWriter/MessagePackReader).
using System;
using System.Buffers;
using System.Linq;
using System.Reflection;
using MessagePack;

namespace MsgPack.Serialization
{
    /// <summary>
    /// Packs an object as a MessagePack array of its marked properties in index order, with nil at
    /// indexes no property has, and unpacks such an array back, skipping entries beyond or without
    /// a property.
    /// </summary>
    public enum EnumSerializationMethod
    {
        ByName,
        ByUnderlyingValue
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class MessagePackMemberAttribute : Attribute
    {
        public MessagePackMemberAttribute(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
    }

    public sealed class SerializationContext
    {
        static SerializationContext _default = new SerializationContext();

        public static SerializationContext Default
        {
            get { return _default; }
            set { _default = value; }
        }

        public EnumSerializationMethod EnumSerializationMethod { get; set; }

        public MessagePackSerializer GetSerializer(Type targetType)
        {
            return new MessagePackSerializer(this, targetType);
        }

        public MessagePackSerializer<T> GetSerializer<T>()
        {
            return new MessagePackSerializer<T>(this);
        }
    }

    public class MessagePackSerializer
    {
        readonly SerializationContext context;
        readonly Type targetType;
        // members[i] is the property marked [MessagePackMember(i)], or null where no property has i
        readonly PropertyInfo[] members;

        internal MessagePackSerializer(SerializationContext context, Type targetType)
        {
            this.context = context;
            this.targetType = targetType;
            var marked = targetType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => new { p, a = p.GetCustomAttribute<MessagePackMemberAttribute>() })
                .Where(x => x.a != null).ToList();
            members = new PropertyInfo[marked.Count == 0 ? 0 : marked.Max(x => x.a.Id) + 1];
            foreach (var x in marked)
                members[x.a.Id] = x.p;
        }

        public byte[] PackSingleObject(object objectTree)
        {
            var buffer = new ArrayBufferWriter<byte>();
            var writer = new MessagePackWriter(buffer);
            writer.WriteArrayHeader(members.Length);
            foreach (var p in members)
                WriteValue(ref writer, p == null ? null : p.GetValue(objectTree));
            writer.Flush();
            return buffer.WrittenSpan.ToArray();
        }

        internal object Unpack(byte[] buffer)
        {
            var reader = new MessagePackReader(buffer);
            var result = Activator.CreateInstance(targetType);
            int count = reader.ReadArrayHeader();
            for (int i = 0; i < count; i++)
            {
                var p = i < members.Length ? members[i] : null;
                if (p == null)
                    reader.Skip();
                else if (reader.TryReadNil())
                    p.SetValue(result, null);
                else
                    p.SetValue(result, ReadValue(ref reader, p.PropertyType));
            }
            return result;
        }

        /// <summary>
        /// Any value but null, a string or an enum by name is written as a 64-bit integer, so a
        /// float is rounded and a nested object or collection throws, unlike MsgPack.Cli, which
        /// packs those types natively.
        /// </summary>
        void WriteValue(ref MessagePackWriter writer, object value)
        {
            if (value == null)
                writer.WriteNil();
            else if (value is string)
                writer.Write((string)value);
            else if (value is Enum && context.EnumSerializationMethod == EnumSerializationMethod.ByName)
                writer.Write(value.ToString());
            else
                writer.Write(Convert.ToInt64(value));
        }

        object ReadValue(ref MessagePackReader reader, Type type)
        {
            if (type == typeof(string))
                return reader.ReadString();
            if (type.IsEnum)
            {
                if (reader.NextMessagePackType == MessagePackType.String)
                    return Enum.Parse(type, reader.ReadString());
                return Enum.ToObject(type, reader.ReadInt64());
            }
            return Convert.ChangeType(reader.ReadInt64(), type);
        }
    }

    public class MessagePackSerializer<T> : MessagePackSerializer
    {
        internal MessagePackSerializer(SerializationContext context) : base(context, typeof(T))
        {
        }

        public T UnpackSingleObject(byte[] buffer)
        {
            return (T)Unpack(buffer);
        }
    }
}
