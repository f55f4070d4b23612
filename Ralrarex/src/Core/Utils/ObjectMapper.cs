/*
 * Keeps one conversion per pair of source and destination types in a shared dictionary, and locks
 * it for both registration and lookup.
 */
using System;
using System.Collections.Generic;

namespace Ralrarex.Core.Utils
{
    /// <summary>
    /// Maps registered at start, looked up by the source's runtime type and the wanted type.
    /// </summary>
    public static class ObjectMapper
    {
        private static readonly Dictionary<(Type, Type), Func<object, object>> _maps = new Dictionary<(Type, Type), Func<object, object>>();

        public static void CreateMap<TSource, TDestination>(Func<TSource, TDestination> map)
        {
            lock (_maps)
                _maps[(typeof(TSource), typeof(TDestination))] = source => map((TSource)source);
        }

        public static TDestination Map<TDestination>(object source)
        {
            if (source == null)
                return default(TDestination);

            Func<object, object> map;
            lock (_maps)
            {
                // The key uses the source's exact runtime type, so a map registered for a base
                // type does not serve a derived one. A pair with no map throws.
                if (!_maps.TryGetValue((source.GetType(), typeof(TDestination)), out map))
                    throw new InvalidOperationException($"No map from {source.GetType().Name} to {typeof(TDestination).Name}");
            }

            return (TDestination)map(source);
        }
    }
}
