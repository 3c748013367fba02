using System;
using System.Reflection;
using ProtoBuf.Meta;
using ProtoBuf.Serializers;

/// <summary>
/// The type model the client serializes its ops and network messages with. It knows the library's
/// protobuf contracts through protobuf-net's runtime model (RuntimeTypeModel.Default), whose
/// serializer for each type it hands on.
/// </summary>
public class MnMSerializer : TypeModel
{
    // The runtime model keeps its serializer lookup protected, so it is reached by reflection.
    private static readonly MethodInfo runtimeGetSerializer = typeof(RuntimeTypeModel).GetMethod("GetSerializer", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null);

    public MnMSerializer()
    {
    }

    protected override ISerializer<T> GetSerializer<T>()
    {
        return (ISerializer<T>)runtimeGetSerializer.MakeGenericMethod(typeof(T)).Invoke(RuntimeTypeModel.Default, null);
    }
}
