/*
 * Marks a point in the GPU command stream with an empty any-samples-passed query and flushes it.
 * Wait polls every 2 ms until the result is available, then deletes the query.
 */
using System.Threading.Tasks;
using Common.DependencyServices;
using OpenTK.Graphics.ES20;

namespace Common.Droid.GLRenderer
{
	class Query : IQuery
	{
		int queryHandle;

		public static Query CreateStart()
		{
			var query = new Query();
			GL.Ext.GenQueries(1, out query.queryHandle);
			GL.Ext.BeginQuery(All.AnySamplesPassedExt, query.queryHandle);
			GL.Ext.EndQuery(All.AnySamplesPassedExt);
			GL.Flush();
			return query;
		}

		public void Wait()
		{
			int done = 0;
			while (done == 0)
			{
				GL.Ext.GetQueryObject(queryHandle, All.QueryResultAvailable, out done);
				Task.Delay(2).Wait();
			}
			GL.Ext.DeleteQueries(1, ref queryHandle);
		}
	}


}
