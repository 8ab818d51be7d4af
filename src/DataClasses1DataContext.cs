/*
 * Database context whose Users property exposes the User table; the connection string goes
 * straight to DataContext.
 */
namespace WindowsGame1
{
    using System.Data.Linq;

	public partial class DataClasses1DataContext : System.Data.Linq.DataContext
	{
		
		public DataClasses1DataContext(string connection) : 
				base(connection)
		{
		}
		
		public System.Data.Linq.Table<User> Users
		{
			get
			{
				return this.GetTable<User>();
			}
		}
	}
}
