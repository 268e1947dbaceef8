using System;

namespace CyroTix.DbLayer.Lib.Transformer.DBTransformer.Resolver
{
	/// <summary>
	/// Delegate Definitionsfile
	/// </summary>
	public delegate void TransformDelegate(CyroTix.DbLayer.Lib.Parser.INode transInfo);
}
