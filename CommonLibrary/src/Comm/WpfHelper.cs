/*
 * Searches a WPF visual tree through VisualTreeHelper, downward from an element for descendants by
 * generic type, exact runtime type, type name or element Name, and upward for an ancestor. Each
 * downward search is a depth-first, pre-order recursion: a node is tested before its own children,
 * and those children before the node's next sibling, so "first" always means first in that order.
 * The element passed in is never tested itself, only its descendants or ancestors. All methods are
 * static and keep no state between calls, reading the tree as it stands at call time.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace CommonLibrary.Comm
{
    public class WpfHelper
    {
        /// <summary>
        /// 获取子对象集合
        /// </summary>
        /// <typeparam name="T">子对象类型</typeparam>
        /// <param name="obj">父级对象</param>
        /// <param name="typename">子对象名称</param>
        /// <returns></returns>
        public static List<T> GetChildObjects<T>(DependencyObject obj, System.Type typename) where T : FrameworkElement
        {
            DependencyObject child = null;
            List<T> lstchildren = new List<T>();

            // A leaf with zero children skips the loop and returns an empty list, which is what
            // ends the recursion.
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                // Compares the exact runtime type, so an instance of a subclass of typename is not
                // collected even though it passes the T check.
                if (child is T && child.GetType() == typename)
                {
                    lstchildren.Add(((T)child));
                }
                // Recurses into every child, matched or not, so a match nested inside another
                // match is also collected, after its ancestor.
                lstchildren.AddRange(GetChildObjects<T>(child, typename));
            }
            return lstchildren;
        }

        /// <summary>
        /// 获取子对象集合
        /// </summary>
        /// <typeparam name="T">子对象类型</typeparam>
        /// <param name="obj">父级对象</param>
        /// <param name="name">子对象名称</param>
        /// <returns></returns>
        public static List<T> GetChildObjects<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            List<T> lstchildren = new List<T>();

            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                // Compares the full type name from GetType().ToString(), namespace included (for
                // example "System.Windows.Controls.Button"), not the element's Name. A null or
                // empty name collects every T.
                if (child is T && (child.GetType().ToString() == name | string.IsNullOrEmpty(name)))
                {
                    lstchildren.Add(((T)child));
                }
                lstchildren.AddRange(GetChildObjects<T>(child, name));
            }
            return lstchildren;
        }

        /// <summary>
        /// 获取子对象
        /// </summary>
        /// <typeparam name="T">子对象类型</typeparam>
        /// <param name="obj">父级对象</param>
        /// <param name="name">子对象名称</param>
        /// <returns></returns>
        public static T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            T grandChild = null;

            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                // Matches on the element's Name, and an empty name takes the first T. A child that
                // is a T with another name is not returned, but its subtree is still searched
                // through the else branch.
                if (child is T && (((T)child).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)child;
                }
                else
                {
                    // A hit anywhere in this child's subtree is returned before any later sibling
                    // is looked at.
                    grandChild = GetChildObject<T>(child, name);
                    if (grandChild != null)
                        return grandChild;
                }
            }
            return null;
        }
       
        /// <summary>
        /// 获取父元素
        /// </summary>
        /// <typeparam name="T">父元素类型</typeparam>
        /// <param name="obj">子级对象</param>
        /// <param name="name">父级对象名称</param>
        /// <returns></returns>
        public static T GetParentObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            // Starts at the parent, so obj itself is never returned even if it matches. Walking
            // past the root gives null.
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            while (parent != null)
            {
                if (parent is T && (((T)parent).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)parent;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }
        /// <summary>
        ///  获取所有的UI元素 
        /// </summary>
        /// <typeparam name="T">父级元素</typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static List<T> GetAllChildsElement<T>(DependencyObject obj) where T : class
        {
            List<T> elements = new List<T>();
            // T only has to be a class, so this collects any visual of type T, interface types
            // included, not only FrameworkElements.
            GetChildUIElement<T>(ref elements,obj);
            return elements;
        }

        /// <summary>
        /// Walks the whole tree and returns the first element in depth-first order, or null if
        /// there is none.
        /// </summary>
        public static T GetAllChildsElementOne<T>(DependencyObject obj) where T : class
        {
            List<T> elements = new List<T>();
            GetChildUIElement<T>(ref elements, obj);
            if (elements != null && elements.Count > 0)
            {
                return elements[0];
            }
            else {
                return null;
            }
            
        }

        /// <summary>
        /// 递归获取　所有的子UI元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="elements"></param>
        /// <param name="obj"></param>
        /// <param name="IsGetOne">默认全部</param>
        public static void GetChildUIElement<T>(ref List<T> elements ,DependencyObject obj,bool IsGetOne=false) where T : class
        {
           
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var c = VisualTreeHelper.GetChild(obj, i);
                // With IsGetOne set, the first match ends this call at once.
                if (c is T)
                {
                    elements.Add(c as T);
                    if (IsGetOne)
                    {
                        return;
                    }
                }
                GetChildUIElement<T>(ref elements, c, IsGetOne);
                // This check carries the stop up through the recursion: once a deeper call has
                // added a match, each caller leaves its loop too. Because it tests Count, a list
                // that already held items on entry stops after the first child's subtree.
                if (IsGetOne && elements.Count > 0)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// 查找控件
        /// </summary>
        /// <param name="reference"></param>
        /// <param name="controlName"></param>
        /// <param name="maxLevel"></param>
        /// <param name="currentLevel"></param>
        /// <returns></returns>
        public static DependencyObject RecursionFindControl(DependencyObject reference, string controlName = "", int maxLevel = int.MaxValue, int currentLevel = 1)
        {
            // Passing DependencyObject as T lets any FrameworkElement match, so only controlName
            // and the level limit narrow the search.
            return RecursionFindControl<DependencyObject>(reference, controlName, maxLevel, currentLevel);
        }

        /// <summary>
        /// currentLevel 1 is the level of reference's direct children, so maxLevel 1 checks only
        /// those children. An empty controlName matches the first T found.
        /// </summary>
        public static T RecursionFindControl<T>(DependencyObject reference, string controlName = "", int maxLevel = int.MaxValue, int currentLevel = 1) where T : class
        {
            DependencyObject child = null;

            //查找的对象为空，直接返回为空
            if (reference == null)
            {
                // child is still null at this point, so this returns null.
                return child as T;
            }

            int count = VisualTreeHelper.GetChildrenCount(reference);
            for (int i = 0; i < count; i++)
            {
                child = VisualTreeHelper.GetChild(reference, i);
                FrameworkElement framworkElement = child as FrameworkElement;

                //查找的对象不是FrameworkElement直接退出查找
                if (framworkElement == null)
                {
                    // A child that is not a FrameworkElement ends the scan of this level, so its
                    // later siblings are not visited.
                    break;
                }

                //判断控件，如果控件为空或者目标控件就直接返回
                if (framworkElement is T && (!string.IsNullOrEmpty(controlName) && framworkElement.Name == controlName || string.IsNullOrEmpty(controlName)))
                {
                    return child as T;
                }

                //判断是否达到最大查找层次
                if (currentLevel < maxLevel)
                {
                    // Each step down adds one to currentLevel. With maxLevel 2, the top call tests
                    // the children at level 1 and recurses with level 2 to test the grandchildren,
                    // but 2 < 2 then fails, so nothing deeper is searched.
                    child = RecursionFindControl<T>(child, controlName, maxLevel, currentLevel + 1) as DependencyObject;

                    if (child != null)
                    {
                        return child as T;
                    }
                }
            }
            return null;
        }


    }
}
