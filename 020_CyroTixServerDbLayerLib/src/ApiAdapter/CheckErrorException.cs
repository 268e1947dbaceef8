/*
 * Exception that carries a message together with any number of SysError values supplied when it is
 * thrown.
 */
using CyroTix.Toolkit.Exceptions;

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    public class CheckErrorException : System.Exception
    {
        public SysError[] Errors { get; private set; }
        public CheckErrorException(string msg, params SysError[] errors)
            : base(msg)
        {
            // Passing no errors stores an empty array, while an explicit null argument is stored
            // as null.
            Errors = errors;
        }
    }
}
