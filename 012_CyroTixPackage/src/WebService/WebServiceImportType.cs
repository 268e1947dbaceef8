/*
 * Names the two import kinds; WebReference has value 0 and ServiceReference 1, so reordering
 * changes serialized values.
 */
#region Usings

using System;

#endregion

namespace CyroTix.Package.WebService
{

[Serializable]
public enum WebServiceImportType {
	WebReference,
	ServiceReference,
}

}
