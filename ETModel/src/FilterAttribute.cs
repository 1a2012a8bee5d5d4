/*
 * Class attribute, usable many times per class, carrying the name of a manager type.
 */
using System;

namespace ETModel
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class FilterAttribute : BaseAttribute
    {
        public string ManagerTypeName { get; }

        public FilterAttribute(string managerTypeName)
        {
            this.ManagerTypeName = managerTypeName;
        }
    }
}
