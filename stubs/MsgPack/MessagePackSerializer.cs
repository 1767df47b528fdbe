// Stand-in for MsgPack.Cli's MsgPack.Serialization: the member attribute the Dto classes carry and
// the serializer the game unpacks with. The work is handed to the MessagePack package
// (MessagePack-CSharp) with its contractless resolver, which writes a map keyed by property name;
// the member ids are kept on the attribute but not used for the layout. Both sides (the game and
// the server stand-in) pack and unpack through this class, so they agree.
using System;

namespace MsgPack.Serialization
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class MessagePackMemberAttribute : Attribute
    {
        public MessagePackMemberAttribute(int id)
        {
            Id = id;
        }

        public int Id { get; }
    }

    public abstract class MessagePackSerializer
    {
        public static MessagePackSerializer<T> Create<T>()
        {
            return new MessagePackSerializer<T>();
        }
    }

    public sealed class MessagePackSerializer<T> : MessagePackSerializer
    {
        static readonly MessagePack.MessagePackSerializerOptions Options =
            MessagePack.Resolvers.ContractlessStandardResolver.Options;

        public byte[] PackSingleObject(T value)
        {
            return MessagePack.MessagePackSerializer.Serialize(value, Options);
        }

        public T UnpackSingleObject(byte[] buffer)
        {
            return MessagePack.MessagePackSerializer.Deserialize<T>(buffer, Options);
        }
    }
}
