/*
 * Asset holding a sheet id and master gid. The fetch routine is set from outside, so FetchSheet
 * needs SetFetchSheetAction called first. busy is not serialized.
 */
using System;
using UnityEngine;

namespace Lanvivia.Google
{
	public class GoogleSheetsDataStorageAsset : UnityScriptableObject
	{
		public string sheetId;
		public string masterSheetGid;
		[NonSerialized]
		public bool busy;
		public bool allowFetch;

		public GoogleSheetsDataStorageAsset()
		{

		}

		private event System.Action fetchSheetAction;

		public void SetFetchSheetAction(Action action)
		{
			fetchSheetAction = action;
		}

		public void FetchSheet()
		{ 
			fetchSheetAction();
		}
	}
}
