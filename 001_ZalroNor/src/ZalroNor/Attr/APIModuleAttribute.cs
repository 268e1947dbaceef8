/*
 * Marks an interface as a top-level API module, storing its name, description, optional customer
 * numbers and a settable Hash for code that reads the attribute through reflection.
 */
using System;
using System.Collections.Generic;

namespace ZalroNor.Attr
{
    /// <summary>
    /// Toplevel API Definition
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public class APIModuleAttribute : Attribute
    {
        private readonly string _desc;
        private readonly string _apiName;
        private readonly List<int> _authorizedCustomers;

        public APIModuleAttribute(string apiName, string desc)
        {
            _desc = desc;
            _apiName = apiName;
        }

        public APIModuleAttribute(string apiName, string desc, params int[] authorizedCustomers)
        {
            _desc = desc;
            _apiName = apiName;
            // The list always starts with 666, ahead of the numbers passed in. For example,
            // ("Api", "d", 5, 7) gives 666, 5, 7. The two-argument constructor leaves
            // AuthorizedCustomers null.
            _authorizedCustomers = new List<int> { 666 };
            _authorizedCustomers.AddRange(authorizedCustomers);
        }

        public string APIName => _apiName;
        public string Description => _desc;

        public List<int> AuthorizedCustomers => _authorizedCustomers;

        /// <summary>
        /// Represents fingerprint of module api
        /// </summary>
        public string Hash { get; set; }
    }
}
