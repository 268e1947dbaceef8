using System;
using System.Collections.Generic;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
	/// <summary>
	/// Server API that stores and loads UI configurations and card layouts per client, user, mandant and machine.
	/// </summary>
	public interface IUiConfigApi
	{
		bool CardLayoutExist(string confKey);
		/// <summary>
		/// The mandant id and the user and machine flags select the scope an entry is addressed in,
		/// together with client, type and key.
		/// </summary>
		void ConfigurationDelete(string clientName, string typeName, string confKey, bool userDependant, int mandantid, bool isMachineDependant);
		bool ConfigurationExist(string clientName, string typeName, string confKey, bool userDependant, int mandantid, bool isMaschineDependant);
		string ConfigurationLoad(string clientName, string typeName, string confKey, bool userDependant, int mandantid, bool isMaschineDependant);
		Dictionary<string, string> ConfigurationLoadForAllUsers(string clientName, string typeName, string confKey, int mandantid, bool isMaschineDependant);
		void ConfigurationSave(string clientName, string typeName, string xmlConfiguration, string confKey, bool userDependant, int mandantid, bool isMaschineDependant);
		/// <summary>
		/// Counterpart of ConfigurationLoadForAllUsers; configurations and their types arrive as
		/// two separate dictionaries.
		/// </summary>
		void ConfigurationSaveForAllUser(string clientName, Dictionary<string, string> configurationList, Dictionary<string, string> configurationTypeList, string confKey, int mandantid, bool isMaschineDependant);
		void DeleteCardLayout(string confKey);
		void DeleteCurrentUserSettings();
		List<string> GetCardWideLayouts(string clientName, string confKey);
		Dictionary<string, string> GetAllCardConfigurations(string clientName, string configKey);
		List<string> GetRoleLayouts(string confKey);
		string LoadCardLayout(string confKey);
		/// <summary>
		/// roleIds are the roles the layout is saved for; GetRoleLayouts looks layouts up by key
		/// alone.
		/// </summary>
		void SaveCardLayout(string clientName, string typeName, string xmlConfiguration, string confKey, List<Guid> roleIds);
	}
}
