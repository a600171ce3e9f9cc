/*
 * Maps string keys to functions that produce values on demand. The Query overloads run the
 * function for a key and return true only when the result has the requested type. The lazily
 * created Instance registers its functions once, in the constructor: here the screen width and
 * height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Trinity.Core.Information
{
public class InformationService
	{
		Dictionary<string, Func<object>> informationFunctions;
		static InformationService instance;

		public InformationService ()
		{
			registerQueries ();
		}

		public static InformationService Instance {
			get {
				if (instance == null)
					instance = new InformationService ();

				return instance;
			}
		}

		public object QueryObject (string key)
		{
			Util.Log("QueryObject called. About to call TryGetCalue");
			Func<object> queryFunc;
			var result = informationFunctions.TryGetValue (key, out queryFunc);
			Util.Log("Called TryGetCalue resiult = " + result);
			if (result) {
				return queryFunc ();
			} else {
				// Unregistered keys give null, which both Query overloads treat as failure.
				return null;
			}
		}

		/// <summary>
		/// The boxed result must be exactly T to pass the is check, so "hw.display.width" yields an
		/// int and Query&lt;long&gt; on it returns false with rval 0.
		/// </summary>
		public bool Query<T> (string key, out T rval) where
		T : struct
		{
			rval = new T ();
			Util.Log("Query called. About to call queryobject");
			object queryResult = QueryObject (key);
			Util.Log("Querybject returned");
			Util.Log("with obj " + queryResult);
			if (queryResult != null && queryResult is T) {
				rval = (T)queryResult;
				Util.Log("[InformationService] Query returning = true result " + rval);
				return true;
			}
			Util.Log("[InformationService] Query returning = false");
			return false;
		}

		public bool Query (string key, out string rval)
		{
			rval = null;
			object queryResult = QueryObject (key);

			if (queryResult != null && queryResult is string) {
				rval = queryResult as string;
				return true;
			}

			return false;
		}

		void registerQueries ()
		{
			informationFunctions = new Dictionary<string, Func<object>> ();
			informationFunctions.Add ("hw.display.width", delegate() {
				return Screen.width;
			});
			informationFunctions.Add ("hw.display.height", delegate() {
				return Screen.height;
			});
		}
	}
}
