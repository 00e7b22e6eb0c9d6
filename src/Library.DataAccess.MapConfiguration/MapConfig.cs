using System;
using System.Data;
using Dapper;

namespace TELRIREX.Library.DataAccess.MapConfiguration
{
    public static class MapConfig
    {
        /// <summary>
        /// SQLite keeps a Guid as upper-case TEXT, as EF Core writes it. Dapper reads and binds it through this handler.
        /// </summary>
        public static void Initialize()
        {
            SqlMapper.AddTypeHandler(new GuidTypeHandler());
        }

        private sealed class GuidTypeHandler : SqlMapper.TypeHandler<Guid>
        {
            public override Guid Parse(object value)
            {
                return Guid.Parse((string)value);
            }

            public override void SetValue(IDbDataParameter parameter, Guid value)
            {
                parameter.Value = value.ToString().ToUpperInvariant();
            }
        }
    }
}
