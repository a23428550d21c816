/// <summary>
/// The type model that reads and writes the DataModels contracts (and plain lists such as
/// List&lt;int&gt;), handing each type to the serializer of protobuf-net's attribute model.
/// </summary>
public sealed class MySerializer : ProtoBuf.Meta.TypeModel
{
    static readonly System.Reflection.MethodInfo s_defaultGetSerializer = typeof(ProtoBuf.Meta.RuntimeTypeModel).GetMethod(
        "GetSerializer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, System.Type.EmptyTypes);

    protected override ProtoBuf.Serializers.ISerializer<T> GetSerializer<T>()
    {
        return (ProtoBuf.Serializers.ISerializer<T>)s_defaultGetSerializer.MakeGenericMethod(typeof(T)).Invoke(ProtoBuf.Meta.RuntimeTypeModel.Default, null);
    }
}
