namespace CyroTix.Vfm.Common.StateTables
{


	using System.Runtime.Serialization;

	using CyroTix.DefLib.Access.Db;
	using CyroTix.Toolkit.Exceptions;

	using static CyroTix.MultiLang.LangHelper;

	/// <summary>
	/// Произошла ошибка определения типа для SQL запроса.
	/// </summary>
	/// <remarks>
	/// Произошла ошибка определения типа для SQL запроса.
	/// </remarks>
	[System.Serializable]
	public sealed class TypeComplianceException : BaseException
	{
		/// <summary>
		/// Конструктор для значения, несовместимого с типом поля.
		/// </summary>
		/// <param name="field">Поле таблицы; не должно быть null.</param>
		/// <param name="value">Несовместимое значение.</param>
		public TypeComplianceException(Field field, object value) : base(T("6575#\"Das Feld {0} in der Tabelle {1} vom Typ: {2} ist nicht kompatibel mit dem Wert: {3}", field.FId, field.Table.TableNo, field.FieldType, value))
		{
		}

		/// <summary>
		/// Сериализация/десериализация объекта. Конструктор для создания исключения из SerializationInfo.
		/// </summary>
		/// <remarks>
		/// Сериализация/десериализация объекта. Конструктор для создания исключения из SerializationInfo.
		/// </remarks>
		/// <param name="info">Свойства исключения в serializiable формате.</param>
		/// <param name="context">Контекст потока выполнения.</param>
		public TypeComplianceException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
