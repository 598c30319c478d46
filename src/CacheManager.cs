/*
 * Keeps the table of response codes in memory so that lookups by code need not query the
 * repository on every call. ResponseCode.Instance gives one shared object whose cache reloads the
 * list from the ResponseCode repository whenever the entry is missing. The list stays cached while
 * it is read at least once a minute.
 */
using Microsoft.Extensions.Caching.Memory;
using QUALAREL_DL.Models;
using QUALAREL_DL.Repository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JALVALIN.Controller
{
    public class CacheManager
    {
        public CacheManager()
        {
        }

        public class ResponseCode
        {
            public MemoryCache Cache { get; set; }

            public static ResponseCode Instance
            {
                get
                {
                    return Nested.instance;
                }
            }

            /// <summary>
            /// Public, so an instance made outside Instance gets its own separate cache.
            /// </summary>
            public ResponseCode()
            {
                this.Cache = new MemoryCache(new MemoryCacheOptions());
            }

            public List<ResponseModel> GetResponseCode()
            {
                List<ResponseModel> result = new List<ResponseModel>();

                // Look for cache key.
                if (!this.Cache.TryGetValue("ResponseCode", out result))
                {
                    result = new ResponseCodeRepo("ResponseCode").Get();

                    // With sliding expiration, each read restarts the 60-second window, so the
                    // list is fetched again only after a full minute with no reads.
                    var cacheEntryOptions = new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromSeconds(60));

                    // Save data in cache.
                    this.Cache.Set("ResponseCode", result, cacheEntryOptions);
                }

                return result;
            }

            public ResponseModel GetByCode(int code)
            {
                var data = this.GetResponseCode().FirstOrDefault(x => x.Code == code);
                // The error text is a small JSON object built from the code's name and message, in
                // the form {"error":"Name - Message"}.
                data.Data = "{\"error\":\"" + $"{data.Name} - {data.Message}" + "\"}";

                return data;
            }

            private class Nested
            {
                static Nested()
                {
                }

                internal static readonly ResponseCode instance = new ResponseCode();
            }
        }
    }
}
