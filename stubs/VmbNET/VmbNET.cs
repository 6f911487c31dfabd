// Stand-in for the camera SDK's .NET API (namespace VmbNET), which no package registry serves.
// It holds only the types that 001_FeatureCompletion names, each with a few members: the
// completer lists these members by reflection and follows their return types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace VmbNET
{
    /// <summary>Entry point of the camera system; the completer only needs its assembly.</summary>
    public interface IVmbSystem : IDisposable
    {
        IReadOnlyList<IFeature> Features { get; }
    }

    /// <summary>Members shared by every camera feature.</summary>
    public interface IFeature
    {
        string Name { get; }
        string Description { get; }
        bool IsReadable { get; }
        bool IsWritable { get; }
        event EventHandler Changed;
    }

    /// <summary>A feature whose current value can be read.</summary>
    public interface IUpdateable<T>
    {
        T Value { get; }
    }

    public interface IIntFeature : IFeature, IUpdateable<long>
    {
        new long Value { get; set; }
        long Minimum { get; }
        long Maximum { get; }
        long Increment { get; }
    }

    public interface IFloatFeature : IFeature, IUpdateable<double>
    {
        new double Value { get; set; }
        double Minimum { get; }
        double Maximum { get; }
        string Unit { get; }
    }

    public interface IEnumFeature : IFeature, IUpdateable<string>
    {
        new string Value { get; set; }
        IReadOnlyList<string> EntryNames { get; }
    }

    public interface ICommandFeature : IFeature
    {
        Task Execute();
        bool IsDone { get; }
    }

    public interface IBoolFeature : IFeature, IUpdateable<bool>
    {
        new bool Value { get; set; }
    }

    public interface IRawFeature : IFeature, IUpdateable<byte[]>
    {
        new byte[] Value { get; set; }
        long Length { get; }
    }

    public interface IStringFeature : IFeature, IUpdateable<string>
    {
        new string Value { get; set; }
        long MaxLength { get; }
    }

    /// <summary>Extension methods on Type that the completer calls.</summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// Returns the constructed IUpdateable&lt;T&gt; that the type is or implements, or null.
        /// </summary>
        public static TypeInfo FindConstructedTypeOfIUpdateableThroughInterface(this Type type)
        {
            return new[] { type }.Concat(type.GetInterfaces())
                .FirstOrDefault(candidate => candidate.IsGenericType && candidate.GetGenericTypeDefinition() == typeof(IUpdateable<>))
                ?.GetTypeInfo();
        }
    }
}
