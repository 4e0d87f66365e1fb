/*
 * Copies categories and fields from a source project into a target project, and moves a project's
 * imported categories and fields into its own masters section. For each referenced category, the
 * import looks in the target's masters section and then its imported section, matching by GUID
 * first and then by name. On a match, the caller's reference is rewritten to the target's ID and
 * GUID. Otherwise the nearest ancestor already in the target is found, the missing chain is
 * created top-down in the database, references are remapped to the new IDs, and the target
 * categories are reloaded. Fields are matched by GUID and then by display name, type and control
 * type; a match gets missing drop-down values, otherwise missing ancestors, the field and its
 * definition package are added. The only shared state is the project objects and the caller's
 * reference list, which is changed in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Windows.Forms;


namespace Elnenor.Library
{
	/// <summary>
	/// Has only static methods and no fields, so every call works solely on the projects,
	/// categories, fields and lists passed in.
	/// </summary>
	public class CasFCHelper
	{
		/// <summary>
		/// Project'in dosya agacindaki category'leri iceren category'yi kaynak project'ten hedef project'e asistan tanimlanmis veriler
		/// bolumune import eder... Hedef projedeki Imported categories altinda varsa sadece o category'ye kategoriyi alir...
		/// </summary>
		/// <param name="_sourceProject">				Kaynak proje</param>
		/// <param name="_targetProject">				Hedef Proje</param>
		/// <param name="_category">						Alinacak root category</param>
		private static CasCategory FindTargetCatInMasters(MLProject _sourceProject, MLProject _targetProject, CasObjectCategory _category, out CasCategory _sourceCategory)
		{
			CasCategory targetCategory = null;
			// Target categories are loaded only when the whole tree is absent, so the section
			// lookups below run on a loaded tree.
			if (_targetProject.RootCategory == null)
				_targetProject.LoadProjectCategories();
			// The reference is resolved by ID in the source tree; if it is not there, both the
			// result and _sourceCategory are null.
			_sourceCategory = CasFCHelper.FindCategoryWithID(_category.ID, _sourceProject.RootCategory);
			if (_sourceCategory == null)
				return null;

			// An empty masters section gives null while _sourceCategory is already set, which the
			// caller keeps as a fallback source.
			if (_targetProject.ProjectRootCategory == null  || _targetProject.ProjectRootCategory.ChildCategories == null || _targetProject.ProjectRootCategory.ChildCategories.Count == 0)
				return null;
			// A GUID match is tried first and a name match is the fallback, so a category with a
			// changed name is still found by GUID, and one with another GUID but the same name is
			// found by name.
			targetCategory = CasFCHelper.FindCategoryWithGUID(_sourceCategory.GUID, _targetProject.ProjectRootCategory);
			if (targetCategory == null)
			{
				targetCategory = CasCategoryManager.FindCategoryWithName(_sourceCategory.Name, _targetProject.ProjectRootCategory);
			}

			// On a match the caller's reference is rewritten in place, so the reference list
			// afterwards points at target categories. Example: source ID 12 matched to target ID
			// 40 leaves _category.ID at 40.
			if (targetCategory != null)
			{
				if (targetCategory.ID != _category.ID)
					_category.ID = targetCategory.ID;
				if (targetCategory.GUID != _category.GUID)
					_category.GUID = targetCategory.GUID;
			}
			return targetCategory;
		}

		/// <summary>
		/// Project'in dosya agacindaki category'leri iceren category'yi kaynak project'ten hedef project'e asistan tanimlanmis veriler
		/// bolumune import eder... Hedef projedeki Imported categories altinda varsa sadece o category'ye kategoriyi alir...
		/// </summary>
		/// <param name="_sourceProject">				Kaynak proje</param>
		/// <param name="_targetProject">				Hedef Proje</param>
		/// <param name="_category">						Alinacak root category</param>
		private static CasCategory FindTargetCatInImporteds(MLProject _sourceProject, MLProject _targetProject, CasObjectCategory _category, out CasCategory _sourceCategory)
		{
			CasCategory targetCategory = null;
			if (_targetProject.RootCategory == null)
				_targetProject.LoadProjectCategories();
			_sourceCategory = CasFCHelper.FindCategoryWithID(_category.ID, _sourceProject.RootCategory);
			if (_sourceCategory == null)
				return null;

			// Same steps as the masters lookup, but over the imported section; an empty imported
			// section gives null with _sourceCategory still set.
			if (_targetProject.ImportedRootCategory == null  || _targetProject.ImportedRootCategory.ChildCategories == null || _targetProject.ImportedRootCategory.ChildCategories.Count == 0)
				return null;
			targetCategory = CasFCHelper.FindCategoryWithGUID(_sourceCategory.GUID, _targetProject.ImportedRootCategory);
			if (targetCategory == null)
			{
				targetCategory = CasCategoryManager.FindCategoryWithName(_sourceCategory.Name, _targetProject.ImportedRootCategory);
			}

			if (targetCategory != null)
			{
				if (targetCategory.ID != _category.ID)
					_category.ID = targetCategory.ID;
				if (targetCategory.GUID != _category.GUID)
					_category.GUID = targetCategory.GUID;
			}
			return targetCategory;
		}


		/// <summary>
		/// Source Catagory'nin GUID veya isim olarak target projectteki Masters CategoryTreeView'da var mi kontrol eder.
		/// </summary>
		/// <param name="_targetProject"></param>
		/// <param name="_sourceCategory"></param>
		/// <returns>null olursa yok</returns>
		private static CasCategory FindTargetCatInMasters(MLProject _targetProject, CasCategory _sourceCategory)
		{
			// A GUID match wins over a name match; null means neither lookup found the category
			// under the masters root.
			CasCategory targetCategory = CasFCHelper.FindCategoryWithGUID(_sourceCategory.GUID, _targetProject.ProjectRootCategory);
			if (targetCategory != null)
				return targetCategory;

			targetCategory = CasCategoryManager.FindCategoryWithName(_sourceCategory.Name, _targetProject.ProjectRootCategory);
			return targetCategory;
		}

		/// <summary>
		/// Source Catagory'nin GUID veya isim olarak target projectteki Imported CategoryTreeView'da var mi kontrol eder.
		/// </summary>
		/// <param name="_targetProject"></param>
		/// <param name="_sourceCategory"></param>
		/// <returns>null olursa yok</returns>
		private static CasCategory FindTargetCatInImporteds(MLProject _targetProject, CasCategory _sourceCategory)
		{
			// Same as the masters version, but searches under the imported root.
			CasCategory targetCategory = CasFCHelper.FindCategoryWithGUID(_sourceCategory.GUID, _targetProject.ImportedRootCategory);
			if (targetCategory != null)
				return targetCategory;

			targetCategory = CasCategoryManager.FindCategoryWithName(_sourceCategory.Name, _targetProject.ImportedRootCategory);
			return targetCategory;
		}

		/// <summary>
		/// Db'den category cekilmis dosya agacundan gelen category'yi bulur...
		/// </summary>
		/// <param name="_catGUID">Bulunacak categorynin GUID'i</param>
		/// <param name="_rootCategory">dosya agaci</param>
		/// <returns>null ise bulunamamis demektir...</returns>
		private static CasCategory FindCategoryWithGUID(string _catGUID, CasCategory _rootCategory)
		{
			// A null GUID returns null at once rather than matching a category whose GUID is also
			// null.
			if (_catGUID == null)
				return null;

			if (_rootCategory == null)
				return null;

			CasCategory findedCat=null;
			// Pre-order depth-first search with the root included: the first category met in that
			// order wins, so with duplicate GUIDs the earliest one in pre-order is returned.
			if (_rootCategory.GUID == _catGUID)
				return _rootCategory;

			if (_rootCategory.ChildCategories == null || _rootCategory.ChildCategories.Count == 0)
				return null;
			foreach (CasCategory child in _rootCategory.ChildCategories)
			{
                if (child.GUID == _catGUID)
					return child;

				findedCat = CasFCHelper.FindCategoryWithGUID(_catGUID, child);
				if (findedCat != null)
					return findedCat;
			}
			// Reached only when no child subtree matched, so findedCat is null here.
			return findedCat;
		}



		/// <summary>
		/// Db'den category cekilmis dosya agacundan gelen category'yi bulur...
		/// </summary>
		/// <param name="_catID">Bulunacak categorynin ID'si</param>
		/// <param name="_rootCategory">dosya agaci</param>
		/// <returns>null ise bulunamamis demektir...</returns>
		private static CasCategory FindCategoryWithID(int _catID, CasCategory _rootCategory)
		{
			// Same pre-order search as the GUID version but comparing IDs; an int ID cannot be
			// null, so only the root is null-checked.
			if (_rootCategory == null)
				return null;

			CasCategory findedCat=null;
			if (_rootCategory.ID == _catID)
				return _rootCategory;

			if (_rootCategory.ChildCategories == null || _rootCategory.ChildCategories.Count == 0)
				return null;
			foreach (CasCategory child in _rootCategory.ChildCategories)
			{
				if (child.ID == _catID)
					return child;

				findedCat = CasFCHelper.FindCategoryWithID(_catID, child);
				if (findedCat != null)
					return findedCat;
			}
			return findedCat;
		}

        
		/// <summary>
		/// Returns the target category standing for _parentCategory or, failing that, its closest
		/// ancestor, searching the imported or masters section per _inImporteds. When the climb
		/// reaches a parent that is null or has one of the three root IDs, the target's section
		/// root is returned instead. Example: source Root &gt; A &gt; B, called with B: if B is
		/// absent in the target, A is tried; if A is absent too and A's parent is a root, the
		/// section root comes back.
		/// </summary>
		private static CasCategory FindNearestTargetCategory(MLProject _sourceProject, MLProject _targetProject, CasCategory _parentCategory, bool _inImporteds)
		{
			// A null start, as for a category with no parent, gives null, and callers pass that on
			// as the parent of the chain to build.
			if (_parentCategory == null)
				return null;
			
			
			CasCategory targetCategory=null;
			if (_inImporteds)
				 targetCategory = CasFCHelper.FindTargetCatInImporteds(_targetProject, _parentCategory);
			else
				targetCategory = CasFCHelper.FindTargetCatInMasters(_targetProject, _parentCategory);
			if (targetCategory == null) 
			{
				// Root categories themselves are never looked up in the target; reaching one means
				// no ancestor below it exists there.
				if(_parentCategory.ParentCategory !=null && _parentCategory.ParentCategory.ID!=CasStatics.ROOT_CAT_ID && 
					_parentCategory.ParentCategory.ID!=CasStatics.ROOT_PRJCAT_ID && _parentCategory.ParentCategory.ID!=CasStatics.ROOT_IMPCAT_ID)
				{
					targetCategory = FindNearestTargetCategory(_sourceProject, _targetProject,  _parentCategory.ParentCategory, _inImporteds);
				}
				else
				{
					if (_inImporteds)
						return _targetProject.ImportedRootCategory;
					else
						return _targetProject.ProjectRootCategory;
				}
				
			}
			return targetCategory;
			
		}

		/// <summary>
		/// Verilen category değilse veya bir parçası değilse verilen dosya ağacına altında/altına ekler. familyTree da belirtilen aileyi imported alanına ekler.
		/// </summary>
		/// <param name="_sourceProject">Kaynak Proje</param>
		/// <param name="_targetProject">Hedef Proje</param>
		/// <param name="_finalParent">Ağaçta nereye eklenecek </param>
		/// <param name="_category">Eklenecek olan category</param>
		/// <param name="_objectCategories">Category referansının bir sonraki adımda oluşturulan category'e güncellenmesi gerekiyor onun için kullanılıyor.</param>
		private static void CreateProjectCategoriesTree(MLProject _sourceProject, MLProject _targetProject, CasCategory _finalParent, CasCategory _category, ArrayList _objectCategories)
		{
			// familyTree collects copies from _category upward, child first, until a category
			// matches _finalParent.
			ArrayList familyTree = new ArrayList();
			CasCategory currCat = _category;
			CasCategory targetImportedCat=null;
			CasCategory familyMember=null;

			// Both inequalities must hold to go on, so the loop ends when either the GUID or the
			// name equals the final parent's; it also ends after adding a category that has no
			// parent.
			while (currCat.GUID !=  _finalParent.GUID && currCat.Name !=  _finalParent.Name)
			{
				// A category already in the target's imported section is copied from there and
				// marked true so it is re-added under its existing ID; otherwise the source copy
				// is marked false and added as new.
				targetImportedCat = CasFCHelper.FindTargetCatInImporteds(_targetProject, currCat);

				if (targetImportedCat != null)
				{
					familyMember = targetImportedCat.Copy();
					familyMember.Tag = true;
				}
				else
				{
					familyMember = currCat.Copy();
					familyMember.Tag = false;
				}
				
				familyTree.Add(familyMember);
				if (currCat.ParentCategory == null) /*Imported üst cat*/
				{ break; } /*Imported kökü*/
				currCat = currCat.ParentCategory;
			}
            
			// Walking familyTree backwards creates the topmost missing ancestor first, directly
			// under _finalParent, so each later category's parent already exists. Example:
			// _category C with parents B and A, where A matches _finalParent: familyTree is [C,
			// B]; B is added under A, then C under B.
			currCat = _finalParent; 
			for (int i = familyTree.Count - 1; i >= 0; i--)
			{
				CasCategory dummyCat = (CasCategory)familyTree[i];
				CasCategory newParentCat = dummyCat.Copy();
				// Tag holds the keep-ID marker here, not a text tag the database could store.
				newParentCat.Tag = null;
				newParentCat.ParentCategory = currCat;
				// Categories built here go into the masters section, so the imported flag is
				// cleared.
				newParentCat.IsImported = false;
				
				if ((bool)dummyCat.Tag)
					_targetProject.Database.CategoryAddWithID(newParentCat);
				else
					_targetProject.Database.CategoryAdd(newParentCat);
				currCat = newParentCat;
				// Every reference still holding the copied category's ID is switched to the ID
				// newParentCat carries after the database add.
				UpdateCategoryIDs(_objectCategories, dummyCat.ID, newParentCat.ID);
			}
		}

		/// <summary>
		/// Verilen category değilse veya bir parçası değilse verilen imported alanına ekler. familyTree da belirtilen aileyi imported alanına ekler.
		/// </summary>
		/// <param name="_targetProject">Target Project</param>
		/// <param name="_finalParent">Category tree'sinin atanacağı Imported üst categoryi</param>
		/// <param name="_category">Eklenecek Category</param>
		/// <param name="_objectCategories">Category referansının bir sonraki adımda oluşturulan category'e güncellenmesi gerekiyor onun için kullanılıyor.</param>
		private static void CreateImportedCategoriesTree(MLProject _targetProject, CasCategory _finalParent, CasCategory _category, ArrayList _objectCategories)
		{
			// Mirrors the project-tree builder for the imported section: ancestors are matched
			// against the masters section instead, the climb also stops at the project and
			// imported root IDs, and created categories are flagged imported.
			ArrayList familyTree = new ArrayList();
			CasCategory currCat = _category;
			CasCategory targetMasterCat = null;
			CasCategory familyMember = null;

			// Stops on a GUID or name match with _finalParent, or on reaching either section root,
			// so a section root is never copied into the chain.
			while (currCat.GUID != _finalParent.GUID && currCat.Name != _finalParent.Name && currCat.ID != CasStatics.ROOT_PRJCAT_ID && currCat.ID != CasStatics.ROOT_IMPCAT_ID)
			{
				targetMasterCat = CasFCHelper.FindTargetCatInMasters(_targetProject, currCat);

				if (targetMasterCat != null)
				{
					familyMember = targetMasterCat.Copy();
					familyMember.Tag = true;
				}
				else
				{
					familyMember = currCat.Copy();
					familyMember.Tag = false;
				}

				familyTree.Add(familyMember);
				if (currCat.ParentCategory == null)
				{ break; }
				currCat = currCat.ParentCategory;
			}

			currCat = _finalParent;
			// Created top-down as in the project-tree builder; a category found in masters is
			// re-added under its masters ID.
			for (int i = familyTree.Count - 1; i >= 0; i--)
			{
				CasCategory dummyCat = (CasCategory)familyTree[i];
				CasCategory newParentCat = dummyCat.Copy();
				// Tag holds the keep-ID marker here, not a text tag the database could store.
				newParentCat.Tag = null;
				newParentCat.ParentCategory = currCat;
				newParentCat.IsImported = true;

				if ((bool)dummyCat.Tag)
					_targetProject.Database.CategoryAddWithID(newParentCat);
				else
					_targetProject.Database.CategoryAdd(newParentCat);
				currCat = newParentCat;
				UpdateCategoryIDs(_objectCategories,dummyCat.ID, newParentCat.ID);
			}
		}

		/// <summary>
		/// Single pass over the references: every entry equal to _oldID, duplicates included, gets
		/// _newID; entries with other IDs are left alone and a null list is a no-op.
		/// </summary>
		private static void UpdateCategoryIDs(ArrayList _objectCategoires, int _oldID, int _newID)
		{
			if (_objectCategoires == null)
				return;
			int count = _objectCategoires.Count;
			for(int i=0;i<count;i++)
			{
				CasObjectCategory objectCategory = (CasObjectCategory)_objectCategoires[i];
				if (objectCategory.ID == _oldID)
					objectCategory.ID = _newID;
			}
		}


		/// <summary>
		/// Assistant template dosyasından Imported Category treeview üzerine category'leri ekler.
		/// </summary>
		/// <param name="_sourceProject"></param>
		/// <param name="_targetProject"></param>
		public static void CategoryGetFromTemplate(MLProject _sourceProject, MLProject _targetProject)
		{
			// Only the source's masters tree is flattened and sent with addToProjectCats true, so
			// the template's categories land in the target's masters section.
			ArrayList catList = new ArrayList();
			// Categories are loaded once if missing; if the masters root is still null afterwards,
			// nothing is imported.
			if (_sourceProject.ProjectRootCategory == null)
				_sourceProject.LoadProjectCategories();

			if (_sourceProject.ProjectRootCategory == null)
				return;
			getCategoryList(catList, _sourceProject.ProjectRootCategory);
			CategoryCheckForImport(_sourceProject, _targetProject, catList, true);
			
		}

		/// <summary>
		/// Flattens the tree in pre-order into references built from each category's GUID and ID,
		/// the root included; the root's entry is skipped later only if its ID is one of the root
		/// constants.
		/// </summary>
		private static void getCategoryList(ArrayList catList, CasCategory rootCat)
		{
			CasObjectCategory category = new CasObjectCategory(rootCat.GUID, rootCat.ID, false);
			catList.Add(category);
			if (rootCat.ChildCategories != null && rootCat.ChildCategories.Count > 0)
			{
				for(int i=0;i<rootCat.ChildCategories.Count;i++)
				{
					CasFCHelper.getCategoryList(catList, rootCat.ChildCategories[i]);
				}
			}
		}

        public static void CategoryCheckForImport(MLProject _sourceProject, MLProject _targetProject, ArrayList _objectCategories)
        {
            // Picks the masters or imported destination from the target project's
            // AutoAddImportedCategories setting.
            CasFCHelper.CategoryCheckForImport(_sourceProject, _targetProject, _objectCategories, _targetProject.AutoAddImportedCategories);
        }

        /// <summary>
        /// Handles each reference except the three root IDs. A match in the target's masters
        /// section, then its imported section, rewrites the reference and ends there. Otherwise the
        /// source category is resolved, its nearest existing ancestor in the destination section is
        /// found, the missing chain is created under it, and the target is reloaded. Masters is
        /// checked first, so a category present in both sections resolves to masters.
        /// </summary>
        public static void CategoryCheckForImport(MLProject _sourceProject, MLProject _targetProject, ArrayList _objectCategories, bool addToProjectCats)
        {
            // A null or empty list returns at once.
            if (_objectCategories == null || _objectCategories.Count == 0)
                return;
            CasCategory targetSelectedCat = null;
            CasCategory sourceSelectedCategory = null;
            if (addToProjectCats)
            {
                for (int i = 0; i < _objectCategories.Count; i++)
                {
                    CasObjectCategory category = _objectCategories[i] as CasObjectCategory;
                    if (category.ID != CasStatics.ROOT_CAT_ID && category.ID != CasStatics.ROOT_PRJCAT_ID && category.ID != CasStatics.ROOT_IMPCAT_ID)
                    {
                        targetSelectedCat = CasFCHelper.FindTargetCatInMasters(_sourceProject, _targetProject, category, out sourceSelectedCategory);
                        if (targetSelectedCat == null)
                        {
                            // tempSouce keeps the source category found by the masters lookup in
                            // case the imported lookup returns none.
                            CasCategory tempSouce = sourceSelectedCategory;
                            targetSelectedCat = CasFCHelper.FindTargetCatInImporteds(_sourceProject, _targetProject, category, out sourceSelectedCategory);
                            if (targetSelectedCat == null)
                            {

                                if (sourceSelectedCategory == null && tempSouce != null)
                                    sourceSelectedCategory = tempSouce;
                                // In this branch the last fallback finds the source by ID; the
                                // imported branch below uses the GUID.
                                if (sourceSelectedCategory == null)
                                    sourceSelectedCategory = CasFCHelper.FindCategoryWithID(category.ID, _sourceProject.RootCategory);
                                if (sourceSelectedCategory != null && targetSelectedCat == null)
                                { // copy parents and selected cat if there is no
                                    CasCategory parentCategory = CasFCHelper.FindNearestTargetCategory(_sourceProject, _targetProject, sourceSelectedCategory.ParentCategory, false);
                                    CasFCHelper.CreateProjectCategoriesTree(_sourceProject, _targetProject, parentCategory, sourceSelectedCategory, _objectCategories);
                                    // Reloading after each creation lets later references match
                                    // the categories just created.
                                    _targetProject.LoadProjectCategories();

                                }
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < _objectCategories.Count; i++)
                {
                    CasObjectCategory category = _objectCategories[i] as CasObjectCategory;
                    if (category.ID != CasStatics.ROOT_CAT_ID && category.ID != CasStatics.ROOT_PRJCAT_ID && category.ID != CasStatics.ROOT_IMPCAT_ID)
                    {
                        targetSelectedCat = CasFCHelper.FindTargetCatInMasters(_sourceProject, _targetProject, category, out sourceSelectedCategory);
                        if (targetSelectedCat == null)
                        {
                            CasCategory tempSouce = sourceSelectedCategory;
                            targetSelectedCat = CasFCHelper.FindTargetCatInImporteds(_sourceProject, _targetProject, category, out sourceSelectedCategory);
                            if (targetSelectedCat == null)
                            {

                                if (sourceSelectedCategory == null && tempSouce != null)
                                    sourceSelectedCategory = tempSouce;
                                if (sourceSelectedCategory == null)
                                    sourceSelectedCategory = CasFCHelper.FindCategoryWithGUID(category.GUID, _sourceProject.RootCategory);
                                if (sourceSelectedCategory != null)
                                {
                                    // copy parents and selected cat if there is no
                                    CasCategory parentCategory = CasFCHelper.FindNearestTargetCategory(_sourceProject, _targetProject, sourceSelectedCategory.ParentCategory, true);
                                    CasFCHelper.CreateImportedCategoriesTree(_targetProject, parentCategory, sourceSelectedCategory, _objectCategories);
                                    _targetProject.LoadProjectCategories();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves an imported category and its subtree into the masters section of the same project.
        /// If masters already holds it, by GUID and then by name, only the imported one is deleted.
        /// Otherwise a new category with the same ID, name and description is attached in memory
        /// under the nearest masters ancestor and moved in the database. Children are handled after
        /// their parent, so a child's ancestor lookup can find the parent just attached.
        /// </summary>
        public static void CategoryMoveToMasters(MLProject _project, CasCategory _category)
		{
			CasCategory targetMasterCat = CasFCHelper.FindCategoryWithGUID(_category.GUID, _project.ProjectRootCategory);
			if (targetMasterCat == null)
				targetMasterCat = CasCategoryManager.FindCategoryWithName(_category.Name, _project.ProjectRootCategory);

			if (targetMasterCat == null)
			{
				// Source and target are the same project here; the climb searches masters for the
				// category's ancestors and falls back to the masters root.
				CasCategory realParentInMasters = CasFCHelper.FindNearestTargetCategory(_project, _project, _category.ParentCategory, false);

				// Önce Project Manager üzerinde Category'i ekle
				CasCategory newCat = new CasCategory();
				newCat.ID = _category.ID;
				newCat.Description = _category.Description;
				newCat.IsImported = false;
				newCat.Name = _category.Name;
				newCat.ParentCategory = realParentInMasters;
                
				newCat.ChildCategories = new CasCategoryCollection();
				realParentInMasters.ChildCategories.Add(newCat);

				// Sonra DB'de Category'i ekle
				_project.Database.CategoryMoveToProject(newCat, realParentInMasters);
			}

			// Recursion runs before the delete below, so children are moved out before their
			// imported parent is removed.
			if (_category.ChildCategories != null && _category.ChildCategories.Count > 0)
			{
				foreach (CasCategory child in _category.ChildCategories)
				{
					CategoryMoveToMasters(_project, child);
				}
			}

			// Is Imported olan Category'i ProjectManager ve DB üzerinden kaldır.
			if (targetMasterCat != null)
				_project.Database.CategoryDelete(_category);
		}

		/// <summary>
		/// Categories are reloaded once, after all top-level imported categories have been moved.
		/// </summary>
		public static void CategoryMoveImportedsToMasters(MLProject _project)
		{
			foreach (CasCategory child in _project.ImportedRootCategory.ChildCategories)
			{
                CategoryMoveToMasters(_project, child);
            }
			_project.LoadProjectCategories();
		}

		#region Fields

		/// <summary>
		/// Pre-order search by GUID with the root included; the first match wins, null means no
		/// match, and a null child list counts as no children.
		/// </summary>
		private static CasField FieldFindWithGUID(string _GUID, CasField _rootField)
		{
			if (_GUID == _rootField.GUID)
				return _rootField;

			CasField foundChild = null;
			int count = (_rootField.ChildFields != null ? _rootField.ChildFields.Count : 0);
			for (int i = 0; i < count; i++)
			{
				CasField child = _rootField.ChildFields[i];
				foundChild = CasFCHelper.FieldFindWithGUID(_GUID, child);
				if (foundChild != null)
					break;
			}
			return foundChild;
		}


		/// <summary>
		/// Matches display name, type and control type together, in pre-order with the root
		/// included; when several fields share all three, the first in that order is returned.
		/// </summary>
		private static CasField FieldFindWithProperties(CasField _field, CasField _rootField)
		{
			// DisplayName, Type ve ControlType'a bakarak CasField'in ağaçta var olduğupn ancak GUID'in değiştiği durumlarda çağrılan metod
			CasField foundChild = null;
			if (_field.DisplayName == _rootField.DisplayName &&
				_field.Type == _rootField.Type &&
				_field.ControlType == _rootField.ControlType)
				return _rootField;

			if (_rootField.ChildFields != null)
			{
				int count = _rootField.ChildFields.Count;
				for (int i = 0; i < count; i++)
				{
					foundChild = CasFCHelper.FieldFindWithProperties(_field, _rootField.ChildFields[i]);
					if (foundChild != null)
						return foundChild;
				}
			}
			return foundChild;
		}


		/// <summary>
		/// A GUID match comes first; the property match catches a field that carries a different
		/// GUID. Only the target's RootField tree is searched.
		/// </summary>
		private static CasField FindTargetField(MLProject _targetProject, CasField _sourceField)
		{
			// Önce Field'in kendi GUID'i ile ara
			// Sonra Field'in Property'leri ile ara
			if (_sourceField == null)
				return null;
			CasField newField = CasFCHelper.FieldFindWithGUID(_sourceField.GUID, _targetProject.RootField);
			if (newField != null)
				return newField;

			newField = CasFCHelper.FieldFindWithProperties(_sourceField, _targetProject.RootField);
			return newField;
		}


		/// <summary>
		/// Merges by text: the source values come first in their order, then each target value
		/// whose ToString text is not already present. Example: source [a, b] and target [b, c]
		/// give [a, b, c]; with no target list the result is just the source values. The target
		/// gets a new list rather than an edited one.
		/// </summary>
		private static void FieldSetDefaultValues(CasField _sourceField, CasField _targetField)
		{
			// Yeni Default Values oluşturup CasField'e set et, diğer Default Valuelar kaybedilmesin
			ArrayList newDefaultValues = new ArrayList();

			// Önce kaynak project'ten default value'ları target'a al
			if (_sourceField.DefaultValues != null)
			{
				int count = _sourceField.DefaultValues.Count;
				for (int i = 0; i < count; i++)
				{
					newDefaultValues.Add(_sourceField.DefaultValues[i]);
				}
			}

			// Target'taki default vlaue'leri kontrol ederek o default value yoksa target'a onları da ekle
			if (_targetField.DefaultValues != null)
			{
				int DefaultValues = _targetField.DefaultValues.Count;
				for (int i = 0; i < DefaultValues; i++)
				{
					bool finded = false;
					for (int j = 0; j < newDefaultValues.Count; j++)
					{
						if (newDefaultValues[j].ToString() == _targetField.DefaultValues[i].ToString())
						{
							finded = true;
							break;
						}
					}
					if (!finded)
						newDefaultValues.Add(_targetField.DefaultValues[i]);
				}
				_targetField.DefaultValues = null;
			}
			_targetField.DefaultValues = newDefaultValues;
		}

		/// <summary>
		/// Appends to the target's list the source values whose text no target value has, creating
		/// the list if null, and returns true only when something was appended. Example: source [a,
		/// b, c] with target [b] appends a and c and returns true; a null source list returns false
		/// without touching the target.
		/// </summary>
		private static bool CheckDefaultValues(CasField _sourceField, CasField _targetField)
		{
			// Yeni Default Values oluşturup CasField'e set et, diğer Default Valuelar kaybedilmesin
			ArrayList sourceFieldDefaultValues = new ArrayList();

			// Önce kaynak project'ten default value'ları target'a al
			if (_sourceField.DefaultValues != null)
			{
				foreach(object defValue in _sourceField.DefaultValues)
				{
					sourceFieldDefaultValues.Add(defValue);
				}
			}
			else
			{
				return false;
			}

			// Target'taki default vlaue'leri kontrol ederek o default value yoksa target'a onları da ekle
			if (_targetField.DefaultValues != null)
			{
				int sourceDefaultValuesCount = _sourceField.DefaultValues.Count;
				for (int i = 0; i < sourceDefaultValuesCount; i++)
				{
					// Target entries are read as strings; each matching source value is removed
					// from the working copy so only missing ones remain.
					foreach (string targetDefaultValue in _targetField.DefaultValues)
					{
						if (_sourceField.DefaultValues[i].ToString() == targetDefaultValue)
						{
							sourceFieldDefaultValues.Remove(_sourceField.DefaultValues[i]);
						}
					}
				}
			}
			else {
				_targetField.DefaultValues = new System.Collections.ArrayList();
            }
            if (sourceFieldDefaultValues.Count>0)
			{
                foreach (var defValue in sourceFieldDefaultValues)
                {
                    _targetField.DefaultValues.Add(defValue);
                }
				return true;
			}
			return false;
		}

		/// <summary>
		/// Pre-order walk: each field is imported into the project fields before its children, so a
		/// child's parent is already in the target when the child is checked.
		/// </summary>
		public static void FieldGetFromTemplate(MLProject _sourceProject, MLProject _targetProject, CasField _rootField)
		{
			CasFCHelper.fieldImportIfNeeded(_sourceProject, _targetProject, _rootField, true);
			if (_rootField.ChildFields != null && _rootField.ChildFields.Count > 0)
			{
				for (int i = 0; i < _rootField.ChildFields.Count; i++)
				{
					CasFCHelper.FieldGetFromTemplate(_sourceProject, _targetProject, _rootField.ChildFields[i]);
				}
			}
		}

		/// <summary>
		/// CordCube Metadata'dan kaynak projeden hedef projeye gerekli field'in import edilmesini saglar.
		/// </summary>
		/// <param name="_sourceProject">				Kaynak proje</param>
		/// <param name="_targetProject">				Hedef Proje</param>
		/// <param name="_items">								Kontrol edilecek field dizisi</param>
		public static void FieldCheckForImport(MLProject _sourceProject, MLProject _targetProject, CasMetadataItemCollection _items)
		{
			// System, read-only and empty-type fields are skipped; the destination follows the
			// target's AutoAddImportedFields setting.
			CasField importField = null;
			int count = _items.Count;
			for (int i = 0; i < count; i++)
			{
				importField = _items[i].Field;
				if (importField.SystemField == false && importField.ReadOnly == false && importField.Type != Enums.CasFieldType.Empty)
				{
					CasFCHelper.fieldImportIfNeeded(_sourceProject, _targetProject, importField, _targetProject.AutoAddImportedFields);
				}
			}
		}

		/// <summary>
		/// CordCube Metadata'dan kaynak projeden hedef projeye gerekli field'in import edilmesini saglar.
		/// </summary>
		/// <param name="_sourceProject">				Kaynak proje</param>
		/// <param name="_targetProject">				Hedef Proje</param>
		/// <param name="_fields">								Kontrol edilecek field dizisi</param>
		public static void FieldCheckForImport(MLProject _sourceProject, MLProject _targetProject, CasFieldCollection _fields)
		{
			// Same filter, but always imports into the project fields.
			CasField importField = null;
			int count = _fields.Count;
			for (int i = 0; i < count; i++)
			{
				importField = _fields[i];
				if (importField.SystemField == false && importField.ReadOnly == false && importField.Type != Enums.CasFieldType.Empty)
				{
					CasFCHelper.fieldImportIfNeeded(_sourceProject, _targetProject, importField, true);
				}
			}
		}

		/// <summary>
		/// True only when the target has neither a field with the same GUID nor one with the same
		/// display name, type and control type.
		/// </summary>
		public static bool IsImportNeeded(MLProject targetProject, CasField fld)
		{
			CasField TargetField = FindTargetField(targetProject,fld);
			return (TargetField == null);
		}

		/// <summary>
		/// Kaynak project'ten hedef projeye field'in import'nu saglar. Kaynak field'in kendisinde oynama yapabiliyor.
		/// Buna dikkat etmek lazim. Copy'ini alip onun uzerinde calisarak bu sorunu onleyebiliriz.
		/// </summary>
		/// <param name="_sourceProject">					Kaynak proje</param>
		/// <param name="_targetProject">					Hedef proje</param>
		/// <param name="fld">										Import edilecek field</param>
		private static void fieldImportIfNeeded(MLProject _sourceProject, MLProject _targetProject, CasField fld, bool addToProjectFields)
		{
			CasField TargetField = null;
			// Target Project'teki Field'ler içinde bul
			TargetField = CasFCHelper.FindTargetField(_targetProject, fld);
			// On a match, fld takes the target's GUID and ID; for drop-down and checked-list
			// fields the missing default values are merged into the target field, which is written
			// to the database only when something was added.
			if (TargetField != null)
			{
				if (fld.GUID != TargetField.GUID)
					fld.GUID = TargetField.GUID;
				if (fld.ID != TargetField.ID)
					fld.ID = TargetField.ID;
				if ((fld.ControlType == Enums.CasControlType.DropDown || fld.ControlType == Enums.CasControlType.CheckedList) && CasFCHelper.CheckDefaultValues(fld, TargetField))
				{
					_targetProject.Database.FieldUpdate(TargetField);
				}
				return;
			}
			CasField newParentField = null;
			CasField importedRootField = null;
			// A project import keeps the hierarchy by creating missing ancestors; an
			// imported-fields import hangs the field directly under the imported root.
			if (addToProjectFields)
				importedRootField = _targetProject.RootField;
			else
				importedRootField = _targetProject.ImportedRootField;
            if (addToProjectFields)
            {
                // missingParents lists ancestors absent from the target, nearest parent first.
                CasField[] missingParents = getMissingParentsInTargetProject(fld, _sourceProject, _targetProject);
                if (missingParents.Length != 0 && missingParents[0] != null)
                {
                    newParentField = missingParents[0];
                    // Added from the top down. Example: F with parents P1 > P2 > P3 where only P3
                    // exists in the target gives [P1, P2]; P2 is added and attached under the
                    // target's P3, P1 becomes P2's child and is added, and F is then added under
                    // P1.
                    for (int i = missingParents.Length - 1; i >= 0; i--)
                    {
                        // hem database yazılıyor hem de ParentField atanıyor.
                        CasField MissingParent = missingParents[i];
                        if (_targetProject.Database.FieldAdd(MissingParent))
                        {
                            // Only the topmost new ancestor is hooked to an existing target field,
                            // looked up by GUID alone; if none is found it is added without being
                            // attached in memory.
                            if (i == missingParents.Length - 1 && MissingParent.ParentField != null)
                            {
                                CasField PField = CasFCHelper.FieldFindWithGUID(MissingParent.ParentField.GUID, _targetProject.RootField);
                                if (PField != null)
                                {
                                    if (PField.ChildFields == null)
                                        PField.ChildFields = new CasFieldCollection();
                                    PField.ChildFields.Add(MissingParent);
                                }
                            }
                            if (i > 0)
                            {
                                missingParents[i - 1].ParentField = MissingParent;
                                if (MissingParent.ChildFields == null)
                                    MissingParent.ChildFields = new CasFieldCollection();
                                MissingParent.ChildFields.Add(missingParents[i - 1]);
                            }
                        }
                    }
                    // fld.ParentField is missingParents[0] here, the nearest new ancestor; the
                    // chosen root is the fallback.
                    newParentField = fld.ParentField ?? importedRootField;
                }
                else
                {   // yeni inserted fieldların parenti atanarak. 
                    // With no missing ancestor, the parent is the target field matching fld's
                    // parent, or the chosen root when fld has no parent or no match.
                    newParentField = CasFCHelper.FindTargetField(_targetProject, fld.ParentField) ?? importedRootField;
                }
            }
            else
            {    // Import Fields
                newParentField = importedRootField;
            }

			fld.ParentField = newParentField; // Hierarchical olarak fld'nin parent'i önceki loopta yazılmamışsa null oluyorsa fld'yi root'a tak
            // After a successful add, the parent is re-resolved by GUID in the target and the new
            // field is read back from the database by the ID fld then holds; that copy is attached
            // as the child before its definition package is imported.
            if (_targetProject.Database.FieldAdd(fld))
            {
                newParentField = _targetProject.FindField(newParentField.GUID);
				CasField newParentField2 = _targetProject.Database.FieldGet(fld.ID);
				newParentField2.ParentField = newParentField;
				if (newParentField.ChildFields == null)
					newParentField.ChildFields = new CasFieldCollection();
				newParentField.ChildFields.Add(newParentField2);
				ImportDefPackages(_sourceProject, _targetProject, fld, newParentField2);
			}
		}

        /// <summary>
        /// Climbs from fld through its parents, loading a missing ParentField from the source
        /// database by ParentFieldID, and collects each parent not found in the target until one is
        /// found or the chain ends. This sets ParentField on source fields as a side effect.
        /// </summary>
        private static CasField[] getMissingParentsInTargetProject(CasField fld, MLProject sourceProject, MLProject targetProject)
        {
            List<CasField> res = new List<CasField>();
			for(CasField targetfield = null; targetfield==null && fld!=null; fld=fld.ParentField)
			{
				if(fld.ParentField == null)
					fld.ParentField = sourceProject.Database.FieldGet(fld.ParentFieldID); // get the database and get the childs
				targetfield = CasFCHelper.FindTargetField(targetProject, fld.ParentField);
				if (targetfield == null)
					res.Add(fld.ParentField);
            }
            return res.ToArray();
        }       

		/// <summary>
		/// Copies a field's definition package and its definitions from the source database to the
		/// target. Both fields end up sharing one package object, so its ID is switched back and
		/// forth. The target ID is stored on the target field, the source ID is restored just long
		/// enough to load the source definitions, and then the target ID is put back before the
		/// definitions are re-owned and added.
		/// </summary>
		public static void ImportDefPackages(MLProject _sourceProject,MLProject _targetProject, CasField sourceField, CasField targetField)
		{
			CasField sourceFld = _sourceProject.FindField(sourceField.GUID);
			CasField targetFld = _targetProject.FindField(targetField.GUID);
			// Returns without changes when either field cannot be found by GUID.
			if (sourceFld == null)
				return;
			if (targetFld == null)
				return;
			sourceFld.DefinitionPackage = _sourceProject.Database.FieldDefPackagesGet(sourceFld.DefinitionPackageID);
			if (sourceFld.DefinitionPackage == null)
				return;
			targetFld.DefinitionPackage = sourceFld.DefinitionPackage;
			int orgID = sourceFld.DefinitionPackage.ID;
			// The ID the package carries after this add is what the target field stores.
			if (!_targetProject.Database.FieldDefPackagesAdd(targetFld.DefinitionPackage))
				return;
			targetFld.DefinitionPackageID = targetFld.DefinitionPackage.ID;
			_targetProject.Database.FieldUpdate(targetFld);
			// Restores the source ID so FieldDefinitionsGet reads the source's definitions.
			sourceFld.DefinitionPackage.ID = orgID;
			_sourceProject.Database.FieldDefinitionsGet(sourceFld.DefinitionPackage);
			// Puts the target ID back, since the same object is also the target field's package.
			sourceFld.DefinitionPackage.ID = targetFld.DefinitionPackageID;
			if (sourceFld.DefinitionPackage.Definitions == null)
				return;
			foreach (MtsFieldDefinition fd in sourceFld.DefinitionPackage.Definitions.Values)
			{
				// Each definition is pointed at the package, now carrying the target ID, before
				// being added to the target.
				fd.OwnerPackage = targetFld.DefinitionPackage;
                _targetProject.Database.FieldDefinitionAdd(fd);
			}
		}

		/// <summary>
		/// Re-parents a field from the imported root to the project root. The database is written
		/// first; on failure ParentField is set back to the imported root and false is returned, so
		/// the in-memory trees change only after a successful write.
		/// </summary>
		public static bool FieldMoveToMasters(MLProject _project, CasField _field)
		{
			CasField importedRoot = _project.ImportedRootField;
			CasField projectRoot = _project.RootField;

			_field.ParentField = projectRoot;
			if (!_project.Database.FieldUpdate(_field))
			{
				_field.ParentField = importedRoot;
				return false;
			}
			if (importedRoot.ChildFields != null)
				importedRoot.ChildFields.Remove(_field);

			if (projectRoot.ChildFields == null)
				projectRoot.ChildFields = new CasFieldCollection();
			projectRoot.ChildFields.Add(_field);
			return true;
		}

		/// <summary>
		/// Works in two passes. The first writes each child's new parent to the database, records
		/// the successes and reverts the failures. The second moves only the successes between the
		/// child collections; this is kept out of the first loop so importedRoot.ChildFields is not
		/// changed while it is being enumerated.
		/// </summary>
		public static void FieldMoveImportedsToMasters(MLProject _project)
		{
			CasField importedRoot = _project.ImportedRootField;
			CasField projectRoot = _project.RootField;
			if (importedRoot.ChildFields != null)
			{
				List<CasField> movedChilds = new List<CasField>(importedRoot.ChildFields.Count);
				foreach (CasField child in importedRoot.ChildFields)
				{
					child.ParentField = projectRoot;
					if (_project.Database.FieldUpdate(child))
						movedChilds.Add(child);
					else
						child.ParentField = importedRoot;
				}
				// The project root's collection is created only when at least one child moved.
				if (movedChilds.Count > 0 && projectRoot.ChildFields == null)
					projectRoot.ChildFields = new CasFieldCollection();
				foreach (CasField child in movedChilds)
				{
					importedRoot.ChildFields.Remove(child);
					projectRoot.ChildFields.Add(child);
				}
				movedChilds.Clear();
			}
		}

		#endregion
	}
}
