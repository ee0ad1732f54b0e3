/*
 * Applies undo and redo for configuration edits recorded as action objects. ConfigurationChanged
 * pushes each action onto an UndoBuffer. Undo and Redo move the buffer's cursor, branch on the
 * action's concrete type and perform the inverse or the original edit on the node tree rooted at
 * Configuration. Every path is resolved through GetNode at the time of the call, so the tree must
 * still match the state the action left it in.
 */
using System;
using System.IO;
using MelviLix.Data;
using MelviLix.Services.Params;

namespace MelviLix.Log.Undo
{
    public class UndoRedo
    {
        private UndoBuffer mUndoBuffer;
        /// <summary>
        /// Root of the node tree; every path stored in an action is resolved against it.
        /// </summary>
        private NodeHost Configuration;

        public UndoRedo(NodeHost configuration)
        {
            mUndoBuffer = new UndoBuffer();
            Configuration = configuration;
        }
        public IAction Undo()
        {
            if (mUndoBuffer.CanUndo)
            {
                // The cursor moves before the type checks, so an action of a type not listed below
                // is stepped over without any change to the tree, and null is returned.
                IAction undone = mUndoBuffer.Undo();
                if (undone is ActionAdd)
                {
                    ActionAdd add = (ActionAdd)undone;
                    // The added node now lives at add.Path, so undo only has to remove it.
                    ActionDeleteNode(add.Path);
                    return add;
                }
                else if (undone is ActionReplace)
                {
                    ActionReplace replace = (ActionReplace)undone;
                    ActionReplaceNode(replace.ObjectPath, replace.OldObject);
                    return replace;
                }
                else if (undone is ActionDelete)
                {
                    ActionDelete delete = (ActionDelete)undone;
                    // The deleted node is re-inserted from the stored copy, under its old parent
                    // and name, at the index it had.
                    ActionAddNode(delete.ParentPath, delete.Object, delete.Name, delete.Index);
                    return delete;
                }
                else if (undone is ActionSettingChanged)
                {
                    ActionSettingChanged setting = (ActionSettingChanged)undone;
                    Configuration.GetNode(setting.Path).SetSetting(setting.OldSetting.Name, setting.OldSetting.Value);
                    return setting;
                }
                else if (undone is ActionValueSettingChanged)
                {
                    ActionValueSettingChanged setting = (ActionValueSettingChanged)undone;
                    Configuration.GetNode(setting.Path).SetValueSetting(setting.Value, setting.Setting, setting.OldData);
                    return setting;
                }
                else if (undone is ActionValueUnitsChanged)
                {
                    ActionValueUnitsChanged setting = (ActionValueUnitsChanged)undone;
                    Configuration.GetNode(setting.Path).SetValueUnits(setting.Value, (SetValueUnitsParams)setting.OldData);
                    return setting;
                }
                else if (undone is ActionRename)
                {
                    ActionRename rename = (ActionRename)undone;
                    // After the rename the node sits at NewPath, so the lookup uses that path and
                    // restores OldName.
                    ActionRenameNode(rename.NewPath, rename.OldName);
                    return rename;
                }
                else if (undone is ActionMove)
                {
                    ActionMove move = (ActionMove)undone;
                    ActionMove(move.ObjectPath, move.OldIndex);
                    return move;
                }
                else if (undone is ActionDrop)
                {
                    ActionDrop drop = (ActionDrop)undone;
                    // The node is looked up at its post-drop path and sent back into OldPath's
                    // parent at its former index.
                    ActionDragDrop(drop.NewPath, drop.OldPath, drop.OldIndex);
                    return drop;
                }
            }
            return null;
        }

        /// <summary>
        /// Mirrors Undo: after the cursor advances, each action is applied again with its new data.
        /// </summary>
        public IAction Redo()
        {
            if (mUndoBuffer.CanRedo)
            {
                IAction redone = mUndoBuffer.Redo();
                if (redone is ActionAdd)
                {
                    ActionAdd add = (ActionAdd)redone;
                    // ActionAdd records no position, so -1 is passed in place of an index.
                    ActionAddNode(add.ParentPath, add.Object, add.Name, -1);
                    return add;
                }
                else if (redone is ActionReplace)
                {
                    ActionReplace replace = (ActionReplace)redone;
                    ActionReplaceNode(replace.ObjectPath, replace.NewObject);
                    return replace;
                }
                else if (redone is ActionDelete)
                {
                    ActionDelete del = (ActionDelete)redone;
                    ActionDeleteNode(del.ObjectPath);
                    return del;
                }
                else if (redone is ActionSettingChanged)
                {
                    ActionSettingChanged setting = (ActionSettingChanged)redone;
                    Configuration.GetNode(setting.Path).SetSetting(setting.NewSetting.Name, setting.NewSetting.Value);
                    return setting;
                }
                else if (redone is ActionValueSettingChanged)
                {
                    ActionValueSettingChanged setting = (ActionValueSettingChanged)redone;
                    Configuration.GetNode(setting.Path).SetValueSetting(setting.Value, setting.Setting, setting.NewData);
                    return setting;
                }
                else if (redone is ActionValueUnitsChanged)
                {
                    ActionValueUnitsChanged setting = (ActionValueUnitsChanged)redone;
                    Configuration.GetNode(setting.Path).SetValueUnits(setting.Value, (SetValueUnitsParams)setting.NewData);
                    return setting;
                }
                else if (redone is ActionRename)
                {
                    ActionRename rename = (ActionRename)redone;
                    // Before redo the node is back at OldPath, which is why this lookup uses
                    // OldPath rather than NewPath.
                    ActionRenameNode(rename.OldPath, rename.NewName);
                    return rename;
                }
                else if (redone is ActionMove)
                {
                    ActionMove move = (ActionMove)redone;
                    ActionMove(move.ObjectPath, move.NewIndex);
                    return move;
                }
                else if (redone is ActionDrop)
                {
                    ActionDrop drop = (ActionDrop)redone;
                    // Appended at the end, as the drop did; the old index may lie past the new
                    // parent's end.
                    ActionDragDrop(drop.OldPath, drop.NewPath, -1);
                    return drop;
                }
            }
            return null;
        }

        /// <summary>
        /// Null actions are ignored, and recording any other action drops every redoable entry.
        /// </summary>
        public void ConfigurationChanged(IAction action)
        {
            if (action != null)
            {
                mUndoBuffer.Do(action);
            }
        }
        /// <summary>
        /// obj.Name is set on the object held by the action itself, and the parent then receives
        /// obj.Clone() rather than obj. That stored object is used again on every later undo or
        /// redo of the same action.
        /// </summary>
        public void ActionAddNode(string parentPath, NodeHost obj, string name, int index)
        {
            NodeHost node = Configuration.GetNode(parentPath);
            obj.Name = name;
            node.AddSubnodeCopy((NodeHost)obj.Clone(), index);
        }
        private void ActionReplaceNode(string objectPath, NodeHost oldObject)
        {
            NodeHost node = Configuration.GetNode(objectPath);
            node.ReplaceNode(oldObject);
        }
        public void ActionDeleteNode(string path)
        {
            NodeHost node = Configuration.GetNode(path);
            node.Remove();
        }
        public void ActionRenameNode(string path, string newName)
        {
            NodeHost node = Configuration.GetNode(path);
            node.Rename(newName);
        }
        public void ActionDragDrop(string currentPath, string newPath, int index)
        {
            // Both paths need a backslash. newPath is cut to its parent, so Root\A\Node becomes
            // Root\A and serves as the move target. Without a backslash, LastIndexOf returns -1
            // and Substring throws ArgumentOutOfRangeException.
            newPath = newPath.Substring(0, newPath.LastIndexOf('\\'));
            NodeHost curNode = Configuration.GetNode(currentPath);
            NodeHost oldParent = Configuration.GetNode(currentPath.Substring(0, currentPath.LastIndexOf('\\')));
            curNode.Move(newPath, index);
        }
        public void ActionMove(string objectPath, int index)
        {
            // Moves the node to a new index under its current parent by passing the parent's own
            // path as the target.
            var node = Configuration.GetNode(objectPath);
            node.Move(node.Parent.Path, index);
        }
        public void ClearUndoBuffer()
        {
            mUndoBuffer.Flush();
        }
        public string GetUndoText()
        {
            return mUndoBuffer.GetUndoText();
        }
        public string GetRedoText()
        {
            return mUndoBuffer.GetRedoText();
        }
    }
}
