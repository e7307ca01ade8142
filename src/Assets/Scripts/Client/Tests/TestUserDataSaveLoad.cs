/*
 * Loads the saved user data at start and gives a tester on-screen buttons to reload, save or
 * delete a hero. The arrow keys move a selection through the hero inventory. Update and OnGUI
 * share the selected index, and the selected hero is drawn in red.
 */
using Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;

namespace Assets.Scripts.Client.Tests
{
	public class TestUserDataSaveLoad : MonoBehaviour 
	{
		private UserData _userData;
		private int _currentSelectedIndex;

		// Use this for initialization
		void Start () 
		{
			_userData = OfflineUserDataAdapter.Load();
		}
		
		// Update is called once per frame
		void Update () 
		{
			// With no heroes, returning here also avoids the modulo by a zero count below.
			if (_userData.InventoryHeroes.Count == 0)
				return;

			if(Input.GetKeyDown(KeyCode.UpArrow))
			{
				// Adding Count - 1 before the modulo keeps the index non-negative, so it wraps
				// upward: index 0 with 3 heroes gives (0 + 3 - 1) % 3 = 2.
				_currentSelectedIndex = (_currentSelectedIndex + _userData.InventoryHeroes.Count - 1) % _userData.InventoryHeroes.Count;
			}
			else if(Input.GetKeyDown(KeyCode.DownArrow))
			{
				// Wraps downward past the end: index 2 with 3 heroes gives 3 % 3 = 0.
				_currentSelectedIndex = (_currentSelectedIndex + 1) % _userData.InventoryHeroes.Count;
			}
		}

		void OnGUI()
		{
			GUILayout.Label(Application.persistentDataPath);
			if(GUILayout.Button("Load User Data"))
			{
				_userData = OfflineUserDataAdapter.Load();
			}
			if(GUILayout.Button("Save User Data"))
			{
				OfflineUserDataAdapter.Save(_userData);
			}
			if(GUILayout.Button("Add Hero"))
			{

			}
			if(GUILayout.Button("Delete Current Selected Hero (the red one)"))
			{
				if(_userData.InventoryHeroes.Count > 0)
				{
					_userData.InventoryHeroes.Remove(_userData.InventoryHeroes[_currentSelectedIndex]);
					// Clamps the index to the shrunken list: deleting index 2 of 3 leaves Count 2,
					// and Min(2, 1) = 1. Emptying the list gives -1, so no row is highlighted.
					_currentSelectedIndex = Mathf.Min(_currentSelectedIndex, _userData.InventoryHeroes.Count - 1);
				}
			}

			GUILayout.Label("Current Heroes Count: " + _userData.InventoryHeroes.Count);
			for (int i = 0; i < _userData.InventoryHeroes.Count; i++)
			{
				bool isSelected = i == _currentSelectedIndex;
				if (isSelected)
				{
					// The previous colour is restored after drawing, so only the selected row is
					// red.
					Color backupColor = GUI.contentColor;
					GUI.contentColor = Color.red;
					ShowHeroConfigData(_userData.InventoryHeroes[i]);
					GUI.contentColor = backupColor;
				}
				else
				{
					ShowHeroConfigData(_userData.InventoryHeroes[i]);
				}
			}
		}

		private void ShowHeroConfigData(UserHeroData userHeroData)
		{
			GUILayout.BeginHorizontal();

			GUILayout.EndHorizontal();
		}
	}
}
