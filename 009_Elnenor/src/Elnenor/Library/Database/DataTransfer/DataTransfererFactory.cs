#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

#endregion Using Directives


namespace Elnenor.Library.Database.DataTransfer
{
	/// <summary>
	/// Factory that builds .NET classes to access a specific database type.
	/// </summary>
	public class DataTransfererFactory: IDataTransfererFactory
	{
		#region Data Members

		private ReadOnlyCollection<IDataTransfererBuilder> m_roBuilders;
		private List<IDataTransfererBuilder> m_Builders;

		#endregion Data Members


		#region Properties

		/// <summary>
		/// Gets the builders registered with this factory.
		/// </summary>
		public IList<IDataTransfererBuilder> Builders
		{
			get
			{
				// This is a read-only view over m_Builders. Later registrations show up in it, but
				// callers cannot add or remove through it.
				return m_roBuilders;
			}
		}

		#endregion Properties


		#region Constructors

		public DataTransfererFactory()
		{
			m_Builders = new List<IDataTransfererBuilder>();
			m_roBuilders = m_Builders.AsReadOnly();
		}

		#endregion Constructors


		#region Public Methods

		/// <summary>
		/// Builds IDataDatabase instance.
		/// </summary>
		/// <param name="dbTypeName">The data base type name to create.<para />The type must have
		/// been previously registered with this factory using a
		/// <see cref="DataTransfererPluginBuilder" /> or by calling <see cref="RegisterBuilder" />.
		/// </param>
		/// <param name="configString">Configuration string.</param>
		public IDataTransferer Create(string dbTypeName, string configString)
		{
			// Names match exactly and case-sensitively, and with duplicate registrations the
			// earliest wins. A null builder in the list makes this throw NullReferenceException.
			var builder = Builders.FirstOrDefault(x => x.DbTypeName == dbTypeName);

			if (builder == null)
			{
				throw new Exception("Unknown database type.");
			}

			var database = builder.Build(configString);

		    return database;
		}

		/// <summary>
		/// Registers a specific builder with this factory.
		/// </summary>
		public void RegisterBuilder(IDataTransfererBuilder builder)
		{
			// Neither a null builder nor a repeated DbTypeName is rejected here.
			m_Builders.Add(builder);
		}

		#endregion Public Methods
	}
}
