/*
 * A Unity asset that holds the shared-key account name and account key for Azure storage. It is
 * created from the editor's asset menu, and both values are returned with surrounding whitespace
 * trimmed.
 */
using System;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Storage
{
	[CreateAssetMenu (fileName = "AzureContainerStorageSettings", menuName = "ALVERIX/Azure Container Storage Settings")]
	public class AzureContainerStorageSettings : ScriptableObject, IAzureContainerStorageSettings
	{
		public string AccountName { get { return accountName.Trim(); } }
		public string AccountKey { get { return accountKey.Trim(); } }
		
		[Header("Access/Shared Key - Account Name")]
		[SerializeField]
		protected string accountName = "examplestorageaccount";

		[Header("Access/Shared Key - Account Key")]
		[SerializeField]
		protected string accountKey = "YOUR_ACCOUNT_KEY";
	}
}
