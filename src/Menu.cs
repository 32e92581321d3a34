/*
 * Provides a menu-list object whose every method forwards to the currently loaded project. All
 * menu data therefore lives in that project, and AGPVars.PROJ must be set before any call.
 */
using System.Reflection;
using Microsoft.Win32;

namespace DORLERO
{
	/// <summary>
	/// DefaultMember marks Item as the member used when a late-bound caller indexes the object
	/// without naming a member.
	/// </summary>
	[DefaultMember("Item")]
	public class AGPMenus
	{
		/// <summary>
		/// Every argument is optional, so a caller can pass only the ones it needs; the defaults
		/// are passed to the project as they stand.
		/// </summary>
		public bool AddMenu(int MenuId = -1, string MenuText = "", int MenuParentId = -1, bool MenuGroup = false, string MenuSource = "", string MenuExtUrl = "", int MenuAnonymous = 0, string MenuSecurity = "", string MenuUrl = "", bool MenuCustomUrl = false, int MenuLevel = 0, bool MenuShow = true, int MenuDisplayOrder = -1, string MenuIconClass = "", bool MenuNavbar = false)
		{
			return AGPVars.PROJ.AddMenu(MenuId, MenuText, MenuParentId, MenuGroup, MenuSource, MenuExtUrl, MenuAnonymous, MenuSecurity, MenuUrl, MenuCustomUrl, MenuLevel, MenuShow, MenuDisplayOrder, MenuIconClass, MenuNavbar);
		}

		public bool ChangeMenu(int MenuId, string MenuText, int MenuParentId, bool MenuGroup, string MenuSource, string MenuExtUrl, int MenuAnonymous, string MenuSecurity, string MenuUrl, bool MenuCustomUrl, int MenuLevel, bool MenuShow, int MenuDisplayOrder, string MenuIconClass, bool MenuNavbar)
		{
			return AGPVars.PROJ.ChangeMenu(MenuId, MenuText, MenuParentId, MenuGroup, MenuSource, MenuExtUrl, MenuAnonymous, MenuSecurity, MenuUrl, MenuCustomUrl, MenuLevel, MenuShow, MenuDisplayOrder, MenuIconClass, MenuNavbar);
		}

		public bool DeleteMenu(int Id)
		{
			return AGPVars.PROJ.DeleteMenu(Id);
		}

		public bool DeleteMenuBySource(string Source)
		{
			return AGPVars.PROJ.DeleteMenuBySource(Source);
		}

		public void Sort()
		{
			AGPVars.PROJ.SortMenu();
		}

		/// <summary>
		/// Count is a method here, not a property, and it reads the project's menu count each time
		/// it is called.
		/// </summary>
		public int Count()
		{
			return AGPVars.PROJ.MenuCount;
		}

		public bool MenuHasID(int Id)
		{
			return AGPVars.PROJ.MenuHasId(Id);
		}

		public AGPMenu GetItemByID(int Id)
		{
			return AGPVars.PROJ.GetMenuItemById(Id);
		}

		public bool MenuHasTable(string Source, string Name)
		{
			return AGPVars.PROJ.MenuHasTable(Source, Name);
		}

		public AGPMenu GetItemByTableName(string Source, string Name)
		{
			return AGPVars.PROJ.GetMenuItemByTableName(Source, Name);
		}

		public AGPMenu Item(int Id)
		{
			return AGPVars.PROJ.MenuItem(Id);
		}
	}
}
