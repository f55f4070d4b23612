using System;
using Ralrarex.Core.Utils;

namespace Ralrarex.Core.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Maps through the map that ObjectMapper holds for this object's runtime type.
        /// </summary>
        public static TDestination Map<TDestination>(this object source) => ObjectMapper.Map<TDestination>(source);

        /// <summary>
        /// Milliseconds since the Unix epoch.
        /// </summary>
        public static long ToMilliseconds(this DateTime date) => new DateTimeOffset(date).ToUnixTimeMilliseconds();
    }
}
