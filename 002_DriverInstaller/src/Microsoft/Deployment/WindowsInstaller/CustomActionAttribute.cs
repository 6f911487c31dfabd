/*
 * Marks a method as a custom action, optionally under a public name; GetName returns that name,
 * which stays null when the parameterless constructor is used.
 */
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
        private string name;

        public CustomActionAttribute() :
            this(null)
        {
        }

        public CustomActionAttribute(string publicName)
        {
            this.name = publicName;
        }

        public string GetName()
        {
            return this.name;
        }
    }
}
