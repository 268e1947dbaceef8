/*
 * Holds the settings of a window context: a personnel function obtained through
 * PersonnelFunctionFactory, an all-mandators flag, and a client context.
 */
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.VfmApi.Lib;
using CyroTix.Server.VfmApi.Lib.Client;
using CyroTix.Toolkit.PersonnelFunction;

namespace CyroTix.DBLayer.Traditional.Context
{
	public class LhWindowContext
	{

		/// <summary>
		/// The client context is requested remotely for the mandant id in the constructing thread's
		/// security token.
		/// </summary>
		public LhWindowContext(PersonnelFunction personnelFunction, bool allMandators)
		{
			PersonnelFunction = PersonnelFunctionFactory.GetOrCreatePersonnelFunction(personnelFunction);
			AllMandators = allMandators;
			var securityToken = SecurityToken.FromThread();
			ClientContext = CallableFactory.Call<IMandantApi>().GetMandantContext(securityToken.MandantId);
		}

		public ClientContext ClientContext
		{
			get; private set;
		}

		public PersonnelFunction PersonnelFunction
		{
			get; private set;
		}

		public bool AllMandators
		{
			get; private set;
		}

		public bool NoStateBar
		{
			get; set;
		}

	}
}
