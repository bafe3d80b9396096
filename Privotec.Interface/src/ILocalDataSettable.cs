/*
 * Lets a caller read or assign local values, held per security and then per field as nested
 * dictionaries.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
	/// <summary>
	/// ILocalDataSettable
	/// </summary>
	public interface ILocalDataSettable
	{
		/// <summary>
		/// LocalData
		/// </summary>
		Dictionary<Security, System.Collections.Generic.Dictionary<Field, object>> LocalData
		{
			get;
			set;
		}        
	}
}
