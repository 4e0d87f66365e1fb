using System;
using System.Collections;
using Elnenor.Library;
using Elnenor.Library.Database;
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    /// <summary>
    /// Unifies categories and fields of a source project with a target project before items are
    /// imported, matching by GUID first and then by name or display properties. Matched objects
    /// from the source have their ID and GUID overwritten with the target's values, so the caller's
    /// objects are changed in place.
    /// </summary>
    public class MtsFCImporter2To3
    {
        private MLProject m_SourceProject;
        private MLProject m_TargetProject;
        private ICasML2Database m_SourceDB;

        /// <summary>
        /// The constructor only stores its arguments. None of the methods shown read these fields;
        /// each takes the projects it works on as parameters.
        /// </summary>
        public MtsFCImporter2To3(MLProject sourcePrj, MLProject targetPrj, ICasML2Database sourceDB)
        {
            m_SourceProject = sourcePrj;
            m_TargetProject = targetPrj;
            m_SourceDB = sourceDB;
        }

        #region Categories

        // \////////////////////////////////////////////////////////////////////////////////
        //  Methods for unifying categories in source and target projects
        // /////////////////////////////////////////////////////////////////////////////////

        /// <summary> 
        /// Find a category that exists under project rood category. 
        /// It is called for each category attached to items in source project.
        /// </summary> 
        /// <param name="_sourceProject">Source project.<br></br> 
        /// </param> 
        /// <param name="_targetProject">Target project.<br></br> 
        /// </param> 
        /// <param name="_category">Category that exists under project root.<br></br> 
        /// </param> 
        /// <param name="_sourceCategory">Found source category objcets. out parameter.<br></br> 
        /// </param> 
        /// <returns>Found category object under the project root category in target project.<br></br> 
        /// </returns>
        private CasCategory FindTargetCatInMasters(MLProject _sourceProject, MLProject _targetProject, CasObjectCategory _category, out CasCategory _sourceCategory)
        {
            // Returns null in three cases: the category is not found by ID in the source tree, the
            // target project root has no children, or no match is found by GUID or by name.
            CasCategory foundCatInMasters = null;
            // \/////////////////////////////////////////////////////////////////
            //  check the project root category in source project
            // //////////////////////////////////////////////////////////////////
            if (_targetProject.RootCategory == null)
            {
                // Loads the target categories only when the whole tree is still missing. The
                // ProjectRootCategory check below depends on this load having run.
                _targetProject.LoadProjectCategories();
            }
            // The object category carries a source-side ID, so the full source tree is searched by
            // that ID to get its GUID and name for matching.
            _sourceCategory = FindCategoryWithID(_category.ID, _sourceProject.RootCategory);
            if (_sourceCategory == null)
            {
                return null;
            }

            // \//////////////////////////////////////////////////////////////////
            //  return null if project root category is empty
            // ///////////////////////////////////////////////////////////////////
            if (_targetProject.ProjectRootCategory == null || _targetProject.ProjectRootCategory.ChildCategories == null || _targetProject.ProjectRootCategory.ChildCategories.Count == 0)
            {
                return null;
            }

            // \/////////////////////////////////////////////////////////////////
            //  find target category by GUID
            // //////////////////////////////////////////////////////////////////
            foundCatInMasters = FindCategoryWithGUID(_sourceCategory.GUID, _targetProject.ProjectRootCategory);

            // \\////////////////////////////////////////////////////////////////
            //  if target category is not found by GUID then find by the name
            // ///////////////////////////////////////////////////////////////////
            if (foundCatInMasters == null)
            {
                // The name match is a fallback for categories whose GUID differs between the
                // projects, for example ones created separately in each project with the same
                // name.
                foundCatInMasters = CasCategoryManager.FindCategoryWithName(_sourceCategory.Name, _targetProject.ProjectRootCategory);
            }

            // \/////////////////////////////////////////////////////////////////
            //  update the source item category id and guid with target category
            // //////////////////////////////////////////////////////////////////
            if (foundCatInMasters != null)
            {
                // Rewriting the ID here redirects the item's category link to the target category.
                // Later ID-based lookups on this same object then resolve against target IDs.
                if (foundCatInMasters.ID != _category.ID)
                {
                    _category.ID = foundCatInMasters.ID;
                }
                if (foundCatInMasters.GUID != _category.GUID)
                {
                    _category.GUID = foundCatInMasters.GUID;
                }
            }
            return foundCatInMasters;
        }

        /// <summary> 
        /// Find a category that exists under imported root category. It is called for each category attached to items in source project.
        /// </summary> 
        /// <param name="_sourceProject">Source project.<br></br> 
        /// </param> 
        /// <param name="_targetProject">Target project.<br></br> 
        /// </param> 
        /// <param name="_category">Category that exists under imported root.<br></br> 
        /// </param> 
        /// <param name="_sourceCategory">Found source category objcets. out parameter.<br></br> 
        /// </param> 
        /// <returns>Found category object under the imported root category in target project.<br></br> 
        /// </returns> 
        private CasCategory FindTargetCatInImporteds(MLProject _sourceProject, MLProject _targetProject, CasObjectCategory _category, out CasCategory _sourceCategory)
        {
            // Mirrors FindTargetCatInMasters but searches under the imported root. Because
            // _category may already have been rewritten by the masters search, its ID is looked up
            // again in the source tree here.
            CasCategory foundCatInImporteds = null;

            // \/////////////////////////////////////////////////////////////////
            //  check the imported root category in source project
            // //////////////////////////////////////////////////////////////////
            if (_targetProject.RootCategory == null)
            {
                _targetProject.LoadProjectCategories();
            }
            _sourceCategory = FindCategoryWithID(_category.ID, _sourceProject.RootCategory);
            if (_sourceCategory == null)
            {
                return null;
            }

            // \//////////////////////////////////////////////////////////////////
            //  return null if imported root category is empty
            // ///////////////////////////////////////////////////////////////////
            if (_targetProject.ImportedRootCategory == null || _targetProject.ImportedRootCategory.ChildCategories == null || _targetProject.ImportedRootCategory.ChildCategories.Count == 0)
            {
                return null;
            }

            // \/////////////////////////////////////////////////////////////////
            //  find target category by GUID
            // //////////////////////////////////////////////////////////////////
            foundCatInImporteds = FindCategoryWithGUID(_sourceCategory.GUID, _targetProject.ImportedRootCategory);

            // \\////////////////////////////////////////////////////////////////
            //  if target category is not found by GUID then find by the name
            // ///////////////////////////////////////////////////////////////////
            if (foundCatInImporteds == null)
            {
                foundCatInImporteds = CasCategoryManager.FindCategoryWithName(_sourceCategory.Name, _targetProject.ImportedRootCategory);
            }

            // \/////////////////////////////////////////////////////////////////
            //  update the source item category id and guid with target category
            // //////////////////////////////////////////////////////////////////
            if (foundCatInImporteds != null)
            {
                if (foundCatInImporteds.ID != _category.ID)
                {
                    _category.ID = foundCatInImporteds.ID;
                }
                if (foundCatInImporteds.GUID != _category.GUID)
                {
                    _category.GUID = foundCatInImporteds.GUID;
                }
            }

            return foundCatInImporteds;
        }

        /// <summary> 
        /// Find a category that exists under project rood category. It is called for each _category given by this method.
        /// </summary> 
        /// <param name="_sourceProject">Source project.<br></br> 
        /// </param> 
        /// <param name="_targetProject">Target project.<br></br> 
        /// </param> 
        /// <param name="_sourceCategory">Category that exists under project root.<br></br> 
        /// </param> 
        /// <returns>Found category object under the root category in target project.<br></br> 
        /// </returns>
        private CasCategory FindTargetCatInMasters(MLProject _sourceProject, MLProject _targetProject, CasCategory _sourceCategory)
        {
            // This overload does not touch the category's ID or GUID. It is used while walking
            // parent chains, where the source objects must stay unchanged.
            CasCategory foundCategory = null;

            // \/////////////////////////////////////////////////////////////////
            //  find target category by GUID
            // //////////////////////////////////////////////////////////////////
            foundCategory = FindCategoryWithGUID(_sourceCategory.GUID, _targetProject.ProjectRootCategory);
            if (foundCategory != null)
            {
                return foundCategory;
            }

            // \\////////////////////////////////////////////////////////////////
            //  if target category is not found by GUID then find by the name
            // ///////////////////////////////////////////////////////////////////
            foundCategory = CasCategoryManager.FindCategoryWithName(_sourceCategory.Name, _targetProject.ProjectRootCategory);
            return foundCategory;
        }

        /// <summary> 
        /// Find a category that exists under imported root category. It is called for each _category given by this method.
        /// </summary> 
        /// <param name="_sourceProject">Source project.<br></br> 
        /// </param> 
        /// <param name="_targetProject">Target project.<br></br> 
        /// </param> 
        /// <param name="_sourceCategory">Category that exists under imported root.<br></br> 
        /// </param> 
        /// <returns>Found category object under the imported root category in target project.<br></br> 
        /// </returns> 
        private CasCategory FindTargetCatInImporteds(MLProject _sourceProject, MLProject _targetProject, CasCategory _sourceCategory)
        {
            CasCategory foundCategory = null;

            // \/////////////////////////////////////////////////////////////////
            //  find target category by GUID
            // //////////////////////////////////////////////////////////////////
            foundCategory = FindCategoryWithGUID(_sourceCategory.GUID, _targetProject.ImportedRootCategory);
            if (foundCategory != null)
            {
                return foundCategory;
            }

            // \\////////////////////////////////////////////////////////////////
            //  if target category is not found by GUID then find by the name
            // ///////////////////////////////////////////////////////////////////
            foundCategory = CasCategoryManager.FindCategoryWithName(_sourceCategory.Name, _targetProject.ImportedRootCategory);
            return foundCategory;
        }

        /// <summary> 
        /// Find a category under the given root category based on the GUID of the category since the given target category is a copy of the one.
        /// </summary> 
        /// <param name="_catGUID">GUID of the category.<br></br>
        /// </param> 
        /// <param name="_rootCategory">Root category that will be searched for the category.<br></br> 
        /// </param> 
        /// <returns>Found category object if exists, otherwise null.<br></br> 
        /// </returns>
        private CasCategory FindCategoryWithGUID(string _catGUID, CasCategory _rootCategory)
        {
            // A depth-first search that checks the given root itself first. A null GUID never
            // matches, even against categories whose GUID is also null.
            CasCategory foundCat = null;
            if (_catGUID == null)
            {
                return null;
            }

            // \/////////////////////////////////////////////////////////////////
            //  return null if root category is empty
            // //////////////////////////////////////////////////////////////////
            if (_rootCategory == null)
            {
                return null;
            }

            // \/////////////////////////////////////////////////////////////////
            //  search target category under the root category
            // //////////////////////////////////////////////////////////////////
            if (_rootCategory.GUID == _catGUID)
            {
                return _rootCategory;
            }

            if (_rootCategory.ChildCategories == null || _rootCategory.ChildCategories.Count == 0)
            {
                return null;
            }

            foreach (CasCategory cat in _rootCategory.ChildCategories)
            {
                // \\////////////////////////////////////////////////////////////////
                //  check the category itself
                // ///////////////////////////////////////////////////////////////////
                if (cat.GUID == _catGUID)
                {
                    return cat;
                }

                // \\////////////////////////////////////////////////////////////////
                //  check child categories
                // ///////////////////////////////////////////////////////////////////
                else
                {
                    // The recursion checks the child again before descending. That check is
                    // redundant but harmless; the first match in pre-order wins.
                    foundCat = FindCategoryWithGUID(_catGUID, cat);
                    if (foundCat != null)
                    {
                        return foundCat;
                    }
                }
            }

            return foundCat;
        }

        /// <summary> 
        /// Finds category under the given root category with the category id.
        /// </summary> 
        /// <param name="_catID">ID of the category.<br></br>
        /// </param> 
        /// <param name="_rootCategory">Root category that will be searched for the target category.<br></br> 
        /// </param> 
        /// <returns>Found category object if it is found, otherwise null.<br></br> 
        /// </returns>
        private CasCategory FindCategoryWithID(int _catID, CasCategory _rootCategory)
        {
            // A depth-first search by integer ID. IDs are only meaningful within one project's
            // database, so callers pass the tree of the project the ID came from.
            CasCategory foundCat = null;
            // \/////////////////////////////////////////////////////////////////
            //  return null if root category is empty
            // //////////////////////////////////////////////////////////////////
            if (_rootCategory == null)
            {
                return null;
            }

            // \/////////////////////////////////////////////////////////////////
            //  search target category under the root category
            // //////////////////////////////////////////////////////////////////
            if (_rootCategory.ID == _catID)
            {
                return _rootCategory;
            }

            if (_rootCategory.ChildCategories == null || _rootCategory.ChildCategories.Count == 0)
            {
                return null;
            }

            foreach (CasCategory cat in _rootCategory.ChildCategories)
            {
                // \\////////////////////////////////////////////////////////////////
                //  check the category itself
                // ///////////////////////////////////////////////////////////////////
                if (cat.ID == _catID)
                {
                    return cat;
                }

                // \\////////////////////////////////////////////////////////////////
                //  check child categories
                // ///////////////////////////////////////////////////////////////////
                else
                {
                    foundCat = FindCategoryWithID(_catID, cat);
                    if (foundCat != null)
                    {
                        return foundCat;
                    }
                }
            }
            return foundCat;
        }

        /// <summary> 
        /// Finds nearest category to the given category. Note this method start with the parent of the category because the give category is not found in the target project.
        /// </summary> 
        /// <param name="_sourceProject">Source project.<br></br> 
        /// </param> 
        /// <param name="_targetProject">Target project.<br></br> 
        /// </param> 
        /// <param name="_parentCategory">Parent category for the category that is being tried to find in target project.<br></br> 
        /// </param>
        /// <param name="_inImporteds">True if the category should be searched under the imported category in target project, false if under the project root category.<br></br> 
        /// </param> 
        /// <returns>Found category object.<br></br> 
        /// </returns>
        private CasCategory FindNearestTargetCategory(MLProject _sourceProject, MLProject _targetProject, CasCategory _parentCategory, bool _inImporteds)
        {
            // Walks up the source ancestors until one has a counterpart in the target, and returns
            // it as the attachment point for the missing branch. Example: for source A/B/C with
            // only A present in the target, a call with B returns the target's A.
            if (_parentCategory == null)
            {
                return null;
            }

            CasCategory foundCat = null;

            if (_inImporteds)
            {
                foundCat = FindTargetCatInImporteds(_sourceProject, _targetProject, _parentCategory);
            }
            else
            {
                foundCat = FindTargetCatInMasters(_sourceProject, _targetProject, _parentCategory);
            }

            if (foundCat == null)
            {
                // The walk stops below the three fixed root IDs and falls back to the target's own
                // project or imported root. Source roots are never matched against target
                // categories.
                if (_parentCategory.ParentCategory != null && _parentCategory.ParentCategory.ID != CasStatics.ROOT_CAT_ID &&
                    _parentCategory.ParentCategory.ID != CasStatics.ROOT_PRJCAT_ID && _parentCategory.ParentCategory.ID != CasStatics.ROOT_IMPCAT_ID)
                {
                    foundCat = FindNearestTargetCategory(_sourceProject, _targetProject, _parentCategory.ParentCategory, _inImporteds);
                }
                else
                {
                    if (_inImporteds)
                    {
                        return _targetProject.ImportedRootCategory;
                    }
                    else
                    {
                        return _targetProject.ProjectRootCategory;
                    }
                }
            }

            return foundCat;
        }

        /// <summary> 
        /// Copies all categories under the given category to root category.
        /// </summary> 
        /// <param name="_sourceProject">Source project.<br></br> 
        /// </param> 
        /// <param name="_targetProject">Target project.<br></br> 
        /// </param> 
        /// <param name="_finalParent">Parent category that the copied category will be saved under.<br></br>
        /// </param> 
        /// <param name="_category">Category to create a structure otherwise save under parent category.<br></br> 
        /// </param> 
        /// <param name="_objectCategories">Set of categories that attached to the items imported from source project.<br></br> 
        /// </param>
        private void CreateProjectCategoriesTree(MLProject _sourceProject, MLProject _targetProject, CasCategory _finalParent, CasCategory _category, ArrayList _objectCategories)
        {
            // Collects the chain from _category up to _finalParent, then recreates it top-down.
            // Each parent must be stored first so that its new ID exists before its children refer
            // to it.
            ArrayList orderedCategories = new ArrayList();
            CasCategory parent = _category;
            CasCategory foundCategory = null;
            CasCategory newCategory = null;

            // \/////////////////////////////////////////////////////////////////
            //  add all parents in list first
            // //////////////////////////////////////////////////////////////////
            while (parent.GUID != _finalParent.GUID && parent.Name != _finalParent.Name)
            {
                foundCategory = FindTargetCatInImporteds(_sourceProject, _targetProject, parent);
                if (foundCategory != null)
                {
                    newCategory = foundCategory.Copy();
                    // Tag records whether a target counterpart exists. When it does, the copy
                    // keeps that category's existing ID through CategoryAddWithID; otherwise
                    // CategoryAdd assigns a new one.
                    newCategory.Tag = true;
                }
                else
                {
                    newCategory = parent.Copy();
                    newCategory.Tag = false;
                }
                orderedCategories.Add(newCategory);
                parent = parent.ParentCategory;
                // Reaching the top of the source tree without meeting _finalParent ends the walk.
                // Everything collected so far is still attached under _finalParent.
                if (parent == null)
                {
                    break;
                }
            }

            // \/////////////////////////////////////////////////////////////////
            //  add them reversely under the given category.
            // //////////////////////////////////////////////////////////////////
            parent = _finalParent;
            // The list was built leaf first, so iterating in reverse creates ancestors before
            // their descendants.
            for (int i = orderedCategories.Count - 1; i >= 0; i--)
            {
                CasCategory curCategory = (CasCategory)orderedCategories[i];
                CasCategory copyCategory = curCategory.Copy();
                copyCategory.ParentCategory = parent;
                copyCategory.IsImported = false;
                if ((bool)curCategory.Tag == true)
                {
                    _targetProject.Database.CategoryAddWithID(copyCategory);
                }
                else
                {
                    _targetProject.Database.CategoryAdd(copyCategory);
                }
                parent = copyCategory;
                // \/////////////////////////////////////////////////////////////////
                //  update the ids of given categories with new copied one if exists
                // //////////////////////////////////////////////////////////////////
                UpdateCategoryIDs(_objectCategories, curCategory.ID, copyCategory.ID);
            }
        }

        /// <summary> 
        /// Copies all categories under the given category to imported category.
        /// </summary> 
        /// <param name="_sourceProject">Source project.<br></br> 
        /// </param> 
        /// <param name="_targetProject">Target project.<br></br> 
        /// </param> 
        /// <param name="_finalParent">Parent category that the copied category will be saved under.<br></br>
        /// </param> 
        /// <param name="_category">Category to create a structure otherwise save under parent category.<br></br> 
        /// </param> 
        /// <param name="_objectCategories">Set of categories that attached to the items imported from source project.<br></br> 
        /// </param>
        private void CreateImportedCategoriesTree(MLProject _sourceProject, MLProject _targetProject, CasCategory _finalParent, CasCategory _category, ArrayList _objectCategories)
        {
            // Same as CreateProjectCategoriesTree, but the copies are flagged IsImported. The walk
            // also stops at the project and imported root IDs, so source roots are never copied.
            ArrayList orderedCategories = new ArrayList();
            CasCategory parent = _category;
            CasCategory foundCategory = null;
            CasCategory newCategory = null;

            // \/////////////////////////////////////////////////////////////////
            //  add all parents in list first
            // //////////////////////////////////////////////////////////////////
            while (parent.GUID != _finalParent.GUID && parent.Name != _finalParent.Name && parent.ID != CasStatics.ROOT_PRJCAT_ID && parent.ID != CasStatics.ROOT_IMPCAT_ID)
            {
                // Existing counterparts are looked up under the project root, not the imported
                // root, so a category already present among the masters reuses its ID.
                foundCategory = FindTargetCatInMasters(_sourceProject, _targetProject, parent);
                if (foundCategory != null)
                {
                    newCategory = foundCategory.Copy();
                    newCategory.Tag = true;
                }
                else
                {
                    newCategory = parent.Copy();
                    newCategory.Tag = false;
                }
                orderedCategories.Add(newCategory);
                parent = parent.ParentCategory;
                if (parent == null)
                {
                    break;
                }
            }

            // \/////////////////////////////////////////////////////////////////
            //  add them reversely under the given category.
            // //////////////////////////////////////////////////////////////////
            parent = _finalParent;
            for (int i = orderedCategories.Count - 1; i >= 0; i--)
            {
                CasCategory curCategory = (CasCategory)orderedCategories[i];
                CasCategory copyCategory = curCategory.Copy();
                copyCategory.ParentCategory = parent;
                copyCategory.IsImported = true;
                if ((bool)curCategory.Tag == true)
                {
                    _targetProject.Database.CategoryAddWithID(copyCategory);
                }
                else
                {
                    _targetProject.Database.CategoryAdd(copyCategory);
                }
                parent = copyCategory;
                // \/////////////////////////////////////////////////////////////////
                //  update the ids of given categories with new copied one if exists
                // //////////////////////////////////////////////////////////////////
                UpdateCategoryIDs(_objectCategories, curCategory.ID, copyCategory.ID);
            }
        }

        /// <summary> 
        /// Updates the ids of the given categories with the new id.
        /// </summary> 
        /// <param name="_objectCategoires">All category set attached to the items<br></br>
        /// </param> 
        /// <param name="_oldID">Category id that has been changed<br></br> 
        /// </param> 
        /// <param name="_newID">New category id<br></br> 
        /// </param> 
        private void UpdateCategoryIDs(ArrayList _objectCategoires, int _oldID, int _newID)
        {
            if (_objectCategoires == null)
            {
                return;
            }

            int count = _objectCategoires.Count;
            CasObjectCategory objCategory;
            for (int i = 0; i < count; i++)
            {
                objCategory = (CasObjectCategory)_objectCategoires[i];
                if (objCategory.ID == _oldID)
                {
                    objCategory.ID = _newID;
                }
            }
        }
        #endregion






        /// <summary> 
        /// Makes sure that the categories attached to items in source project exist in target project, 
        /// using the target project setting for adding imported categories to project categories.
        /// </summary> 
        /// <param name="_sourceProject">Source project.<br></br> 
        /// </param> 
        /// <param name="_targetProject">Target project.<br></br> 
        /// </param> 
        /// <param name="_objectCategories">Set of categories that attached to the items imported from source project.<br></br> 
        /// </param> 
        public void CategoryCheckForImport(MLProject _sourceProject, MLProject _targetProject, ArrayList _objectCategories)
        {
            // Uses the target project's AutoAddImportedCategories setting to decide where missing
            // categories go.
            CategoryCheckForImport(_sourceProject, _targetProject, _objectCategories, _targetProject.AutoAddImportedCategories);
        }

        /// <summary> 
        /// Makes sure that the categories attached to items in source project exist in target project.
        /// Missing categories are created under the project root or the imported root category.
        /// </summary> 
        /// <param name="_sourceProject">Source project.<br></br> 
        /// </param> 
        /// <param name="_targetProject">Target project.<br></br> 
        /// </param> 
        /// <param name="_objectCategories">Set of categories that attached to the items imported from source project.<br></br> 
        /// </param> 
        /// <param name="addToProjectCats">Add to project categories<br></br> 
        /// </param> 
        public void CategoryCheckForImport(MLProject _sourceProject, MLProject _targetProject, ArrayList _objectCategories, bool addToProjectCats)
        {
            CasCategory foundCat = null;
            CasCategory sourceCat = null;

            if (addToProjectCats)
            {
                // \/////////////////////////////////////////////////////////////////
                //  check all categories attached to items in objects
                // //////////////////////////////////////////////////////////////////
                CasObjectCategory objCat;
                for (int i = 0; i < _objectCategories.Count; i++)
                {
                    // Both are reset on each pass so that a result from the previous category
                    // cannot leak into this one.
                    foundCat = null;
                    sourceCat = null;
                    // The cast with as gives null for a non-CasObjectCategory entry, and objCat.ID
                    // would then throw. The list must hold only object categories.
                    objCat = _objectCategories[i] as CasObjectCategory;
                    if (objCat.ID != CasStatics.ROOT_CAT_ID && objCat.ID != CasStatics.ROOT_PRJCAT_ID && objCat.ID != CasStatics.ROOT_IMPCAT_ID)
                    {
                        foundCat = FindTargetCatInMasters(_sourceProject, _targetProject, objCat, out sourceCat);
                        
                        if (foundCat == null)
                        {
                            // The second search overwrites the out value, so the source category
                            // found by the first search is kept and restored if the second one
                            // finds none.
                            CasCategory headCat = sourceCat;
                            foundCat = FindTargetCatInImporteds(_sourceProject, _targetProject, objCat, out sourceCat);
                            if (foundCat == null)
                            {
                                if (sourceCat == null && headCat != null)
                                {
                                    sourceCat = headCat;
                                }
                                if(sourceCat == null)
                                    sourceCat = FindCategoryWithID(objCat.ID, _sourceProject.RootCategory);
                                if (sourceCat != null && foundCat == null)
                                {
                                    CasCategory targetParent = FindNearestTargetCategory(_sourceProject, _targetProject, sourceCat.ParentCategory, false);
                                    CreateProjectCategoriesTree(_sourceProject, _targetProject, targetParent, sourceCat, _objectCategories);
                                    // reload the project categories to check the project root category later
                                    _targetProject.LoadProjectCategories();
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // \/////////////////////////////////////////////////////////////////
                //  check all categories attached to items in objects
                // //////////////////////////////////////////////////////////////////
                CasObjectCategory objCat;
                for (int i = 0; i < _objectCategories.Count; i++)
                {
                    // foundCat and sourceCat are not reset in this branch. Each search call
                    // assigns sourceCat anyway, but foundCat keeps its value only until the next
                    // assignment.
                    objCat = _objectCategories[i] as CasObjectCategory;
                    if (objCat.ID != CasStatics.ROOT_CAT_ID && objCat.ID != CasStatics.ROOT_PRJCAT_ID && objCat.ID != CasStatics.ROOT_IMPCAT_ID)
                    {
                        foundCat = FindTargetCatInMasters(_sourceProject, _targetProject, objCat, out sourceCat);

                        if (foundCat == null)
                        {
                            CasCategory headCat = sourceCat;
                            foundCat = FindTargetCatInImporteds(_sourceProject, _targetProject, objCat, out sourceCat);
                            if (foundCat == null)
                            {
                                if (sourceCat == null && headCat != null)
                                {
                                    sourceCat = headCat;
                                }
                                if(sourceCat == null)
                                    sourceCat = FindCategoryWithGUID(objCat.GUID, _sourceProject.RootCategory);
                                if (sourceCat != null)
                                {
                                    CasCategory targetParent = FindNearestTargetCategory(_sourceProject, _targetProject, sourceCat.ParentCategory, true);
                                    CreateImportedCategoriesTree(_sourceProject, _targetProject, targetParent, sourceCat, _objectCategories);
                                    // reload the project categories to check the project root category later
                                    _targetProject.LoadProjectCategories();
                                }
                            }
                        }
                    }
                }
            }
        }

        #region Fields

        // \/////////////////////////////////////////////////////////////////
        //  Methods for unifying fields in source and target projects
        // /////////////////////////////////////////////////////////////////////////////

        private void FieldSetNewProperties(CasField _sourceField, CasField _targetField)
        {
            // The direction of the copy depends on CasField.Copy. This method is not called in the
            // code shown.
            _sourceField.Copy(_targetField);
        }

        /// <summary>
        /// Search field from GUID
        /// </summary>
        /// <param name="_GUID">Field GUID</param>
        /// <param name="_rootField">Root Field</param>
        /// <returns>CasField</returns>
        private CasField FieldFindWithGUID(string _GUID, CasField _rootField)
        {
            // Does not check _rootField for null, so the caller must pass an existing root. The
            // first match in depth-first order wins.
            if (_GUID == _rootField.GUID)
            {
                return _rootField;
            }
            CasField foundField = null;
            int count = _rootField.ChildFields != null ? _rootField.ChildFields.Count : 0;
            CasField fld;
            for (int i = 0; i < count; i++)
            {
                fld = _rootField.ChildFields[i];
                foundField = FieldFindWithGUID(_GUID, fld);
                if (foundField != null)
                {
                    break;
                }
            }
            return foundField;
        }

        /// <summary>
        /// Search field from field properties
        /// </summary>
        /// <param name="_field">Source Field</param>
        /// <param name="_rootField">Target Field</param>
        /// <returns>CasField</returns>
        private CasField FieldFindWithProperties(CasField _field, CasField _rootField)
        {
            // Matches when display name, data type and control type are all equal, so two
            // same-named fields of different types are kept apart. The first match in depth-first
            // order is returned, including the root itself.
            if (_field.DisplayName == _rootField.DisplayName && _field.Type == _rootField.Type && _field.ControlType == _rootField.ControlType)
            {
                return _rootField;
            }

            if (_rootField.ChildFields != null)
            {
                CasField foundField = null;
                int count = _rootField.ChildFields.Count;
                for (int i = 0; i < count; i++)
                {
                    foundField = FieldFindWithProperties(_field, _rootField.ChildFields[i]);
                    if (foundField != null)
                    {
                        return foundField;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same functionality fields in target project
        /// </summary>
        /// <param name="_targetProject">Target Project</param>
        /// <param name="_sourceField">Source Field</param>
        /// <returns>The field</returns>
        private CasField FindTargetField(MLProject _targetProject, CasField _sourceField)
        {
            // The GUID match is preferred. The property match is a fallback for equivalent fields
            // created independently in each project.
            CasField foundField = FieldFindWithGUID(_sourceField.GUID, _targetProject.RootField);

            if (foundField != null)
            {
                return foundField;
            }
            else
            {
                foundField = FieldFindWithProperties(_sourceField, _targetProject.RootField);
                return foundField;
            }
        }

        /// <summary>
        /// Add the fields as default values that are not in target project.
        /// </summary>
        /// <param name="_sourceField">Source Field</param>
        /// <param name="_targetField">Target Field</param>
        private void FieldSetDefaultValues(CasField _sourceField, CasField _targetField)
        {
            // Builds a merged list: all source values first, then target values whose string form
            // is not already present. Example: source [a,b] and target [b,c] give [a,b,c]. Order
            // is kept and duplicates are compared by ToString.
            ArrayList arr = new ArrayList();

            if (_sourceField.DefaultValues != null)
            {
                int counter = _sourceField.DefaultValues.Count;
                for (int i = 0; i < counter; i++)
                {
                    arr.Add(_sourceField.DefaultValues[i]);
                }
            }

            if (_targetField.DefaultValues != null)
            {
                int length = _targetField.DefaultValues.Count;
                bool added = false;

                for (int i = 0; i < length; i++)
                {
                    added = false;
                    for (int j = 0; j < arr.Count; j++)
                    {
                        if (arr[j].ToString() == _targetField.DefaultValues[i].ToString())
                        {
                            added = true;
                            break;
                        }
                    }

                    if (!added)
                    {
                        arr.Add(_targetField.DefaultValues[i]);
                    }
                }
                // Whenever it runs, this method replaces the target's list with a new ArrayList,
                // even when the target had none.
                _targetField.DefaultValues = null;
            }

            _targetField.DefaultValues = arr;
        }

        /// <summary>
        /// Checks the difference bewtween source and target projects for default values of fields
        /// </summary>
        /// <param name="_sourceField">Source Field</param>
        /// <param name="_targetField">Target Field</param>
        /// <returns>true:Selected default values are not in target project, false: Selected default values are all in target project</returns>
        private bool CheckDefaultValues(CasField _sourceField, CasField _targetField)
        {
            // Appends source default values missing from the target, and reports whether anything
            // was added so the caller can skip a database update. A null source list means nothing
            // to add.
            ArrayList arr = new ArrayList();

            if (_sourceField.DefaultValues != null)
            {
                foreach (object str in _sourceField.DefaultValues)
                {
                    arr.Add(str);
                }
            }
            else
            {
                return false;
            }

            if (_targetField.DefaultValues != null)
            {
                int counter = _sourceField.DefaultValues.Count;

                for (int i = 0; i < counter; i++)
                {
                    // The foreach casts each target value to string, so the target list must hold
                    // only strings. ArrayList.Remove deletes just the first equal element, so a
                    // source value repeated in the source list can survive once.
                    foreach (string str in _targetField.DefaultValues)
                    {
                        if (_sourceField.DefaultValues[i].ToString() == str)
                        {
                            arr.Remove(_sourceField.DefaultValues[i]);
                        }
                    }
                }
            }
            else
            {
                _targetField.DefaultValues = new System.Collections.ArrayList();
            }

            if (arr.Count > 0)
            {
                foreach (object str in arr)
                {
                    _targetField.DefaultValues.Add(str);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Import the possible fields from other project as imported fields or normal fields.
        /// </summary>
        /// <param name="_sourceProject">source project</param>
        /// <param name="_targetProject">target project</param>
        /// <param name="_rootField">root field</param>
        public void FieldGetFromTemplate(MLProject _sourceProject, MLProject _targetProject, CasField _rootField)
        {
            // Skips the field with ID 1102 and its whole subtree. Every other field in the subtree
            // is imported into the project fields (addToProjectFields is true).
            if (_rootField.ID == 1102) return;
            fieldImportIfNeeded(_sourceProject, _targetProject, _rootField, true);
           
            if (_rootField.ChildFields != null && _rootField.ChildFields.Count > 0)
            {
                for (int i = 0; i < _rootField.ChildFields.Count; i++)
                {
                    FieldGetFromTemplate(_sourceProject, _targetProject, _rootField.ChildFields[i]);
                }
            }
        }

        /// <summary>
        /// Imports only user-editable fields: system, read-only and undefined-type fields are
        /// skipped. Missing fields go to the project or imported root according to the target's
        /// AutoAddImportedFields setting.
        /// </summary>
        public void FieldCheckForImport(MLProject _sourceProject, MLProject _targetProject, CasMetadataItemCollection _items)
        {
            CasField tmpField = null;
            int count = _items.Count;
            for (int i = 0; i < count; i++)
            {
                tmpField = _items[i].Field;
                if (!tmpField.SystemField && !tmpField.ReadOnly && tmpField.Type != CasFieldType.Undefined)
                {
                    fieldImportIfNeeded(_sourceProject, _targetProject, tmpField, _targetProject.AutoAddImportedFields);
                }
            }
        }

        /// <summary>
        /// A field found in the target has its GUID and ID overwritten on the source object, so
        /// items then refer to the target field. A missing field is added to the database and
        /// attached to the in-memory tree, so later lookups in this run find it.
        /// </summary>
        private void fieldImportIfNeeded(MLProject _sourceProject, MLProject _targetProject, CasField fld, bool addToProjectFields)
        {
            CasField foundField = null;

            // \/////////////////////////////////////////////////////////////////
            //  check each of the fields from the source project (only those attached to the item
            // //////////////////////////////////////////////////////////////////
            foundField = FindTargetField(_targetProject, fld);

            //if we already have this field on target
            if (foundField != null)
            {
                //we should make the ids and GUID fields the same
                if (fld.GUID != foundField.GUID)
                {
                    fld.GUID = foundField.GUID;
                }

                if (fld.ID != foundField.ID)
                {
                    fld.ID = foundField.ID;
                }
                
                //handle the special case (dropdown/checkbox lists)
                if ((fld.ControlType == CasControlType.DropDown || fld.ControlType == CasControlType.CheckedList) && CheckDefaultValues(fld, foundField))
                {
                    _targetProject.Database.FieldUpdate(foundField);
                }
            }
            //if the field doesn't exist on target
            else
            {
                CasField parentField;
                if (addToProjectFields)
                    parentField = _targetProject.RootField;
                else
                    parentField = _targetProject.ImportedRootField;

                // The parent is set before FieldAdd, because the stored row depends on the field's
                // place in the tree.
                fld.ParentField = parentField;
                if (_targetProject.Database.FieldAdd(fld))
                {
                    // Reads the field back by the ID that FieldAdd gives it, so the in-memory tree
                    // holds the stored version. If FieldAdd fails, the tree is left unchanged.
                    CasField newField = _targetProject.Database.FieldGet(fld.ID);
                    newField.ParentField = parentField;
                    if (parentField.ChildFields == null)
                        parentField.ChildFields = new CasFieldCollection();

                    parentField.ChildFields.Add(newField);
                }
            }
        }
        #endregion
    }
}
