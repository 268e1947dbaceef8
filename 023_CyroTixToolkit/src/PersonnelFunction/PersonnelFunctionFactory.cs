/*
 * Returns the given PersonnelFunction unchanged; when it is null, it builds one from the current
 * thread's security-token user id, false and an empty string.
 */
using CyroTix.Framework.Session;


namespace CyroTix.Toolkit.PersonnelFunction
{
    public static class PersonnelFunctionFactory
    {
        public static PersonnelFunction GetOrCreatePersonnelFunction(PersonnelFunction personnelFunction)
        {
            if (personnelFunction != null)
            {
                return personnelFunction;
            }
            return new PersonnelFunction(SecurityToken.FromThread().UserId, false, "");
        }
    }
}
