using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace RenviRo
{
    /// <summary>
    /// 需要记录的类型
    /// </summary>
    public class CommandInfo
    {
        /// <summary>
        /// 命令控件
        /// </summary>
        public FrameworkElement Felement { get; set; }

        /// <summary>
        /// 命令类型
        /// </summary>
        public CommandTypes CommandType { set; get; }

        /// <summary>
        /// 需要保存状态的控件
        /// </summary>
        public object[] Object { set; get; }

        /// <summary>
        /// 图片
        /// </summary>
        public Image image { set; get; }

        /// <summary>
        /// 表格标签
        /// </summary>
        public FrameworkElement gridTable { set; get; }

        /// <summary>
        /// 表格更新前保存的数据
        /// </summary>
        public System.Data.DataTable oldDt { set; get; }

        /// <summary>
        /// 表格更新后保存的数据
        /// </summary>
        public System.Data.DataTable newDt { set; get; }
    }

    /// <summary>
    /// 命令的栈
    /// </summary>
    public class CommandStack
    {
        /// <summary>
        /// 用于Undo实现历史记录的堆栈
        ///命令的栈
        /// </summary>
        static public Stack UndoStack;

        /// <summary>
        /// 用于Redo实现历史记录的堆栈
        /// </summary>
        static public Stack RedoStack;

        /// <summary>
        /// 撤销、重做还原期间为 true：还原时压入的反向记录不清空重做栈
        /// </summary>
        static public bool IsRestoring;

        /// <summary>
        /// 压入撤销栈；用户的新操作清空重做栈
        /// </summary>
        private static void PushUndo(CommandInfo info)
        {
            if (!IsRestoring)
            {
                RedoStack.Clear();
            }
            UndoStack.Push(info);
        }
        /// <summary>
        /// 静态构造函数， 初始化堆栈
        /// </summary>
        static CommandStack()
        {
            // Both stacks are static and created once before first use, so one shared history
            // serves the whole application.
            UndoStack = new Stack();
            RedoStack = new Stack();
        }
        /// <summary>
        /// 添加Undo操作
        /// </summary>
        public static void AddUndo(FrameworkElement felement, CommandTypes commandType, params object[] obj)
        {
            // The stacks are non-generic, so readers must cast each entry back to CommandInfo.
            CommandInfo info = new CommandInfo();
            info.Felement = felement;
            info.CommandType = commandType;
            // obj is an empty array when no values are passed, so code reading Object must check its length.
            info.Object = obj;
            PushUndo(info);
        }

        /// <summary>
        /// 添加Undo操作
        /// </summary>
        public static void AddUndoTable(FrameworkElement felement, FrameworkElement gridTable, CommandTypes commandType, object[] obj = null)
        {
            CommandInfo info = new CommandInfo();
            info.Felement = felement;
            // A table entry also keeps the grid table, so undo can act on the table and not just
            // the element that holds it.
            info.gridTable = gridTable;
            info.CommandType = commandType;
            info.Object = obj;
            PushUndo(info);
        }

        /// <summary>
        /// 添加Redo操作
        /// </summary>
        public static void AddRedo(FrameworkElement felement, CommandTypes commandType, object[] obj = null)
        {
            CommandInfo info = new CommandInfo();
            info.Felement = felement;
            info.CommandType = commandType;
            info.Object = obj;
            RedoStack.Push(info);
        }

        /// <summary>
        /// 添加Redo操作
        /// </summary>
        public static void AddRedoTable(FrameworkElement felement, FrameworkElement gridTable, CommandTypes commandType, object[] obj = null)
        {
            // Mirrors AddUndoTable but pushes onto RedoStack. The two stacks hold entries of the
            // same shape so one entry can move between them.
            CommandInfo info = new CommandInfo();
            info.Felement = felement;
            info.gridTable = gridTable;
            info.CommandType = commandType;
            info.Object = obj;
            RedoStack.Push(info);
        }

        /// <summary>
        /// 添加Undo操作
        /// </summary>
        public static void AddSerializeUndo(FrameworkElement felement, CommandTypes commandType, System.Data.DataTable oldDt, System.Data.DataTable newDt, params object[] obj)
        {
            CommandInfo info = new CommandInfo();
            info.Felement = felement;
            info.CommandType = commandType;
            // Both the before and after tables are kept in one entry, so the same entry can
            // restore either state when undoing or redoing.
            info.oldDt = oldDt;
            info.newDt = newDt;
            info.Object = obj;
            PushUndo(info);
        }

        /// <summary>
        /// 添加Redo操作
        /// </summary>
        public static void AddSerializeRedo(FrameworkElement felement, CommandTypes commandType, System.Data.DataTable oldDt, System.Data.DataTable newDt, object[] obj = null)
        {
            CommandInfo info = new CommandInfo();
            info.Felement = felement;
            info.CommandType = commandType;
            info.oldDt = oldDt;
            info.newDt = newDt;
            info.Object = obj;
            RedoStack.Push(info);
        }
    }
}
