/*
 * Models a parsed path into a data tree. TdlPathPart is one step (root, level up, name, number,
 * branch selector or wildcard), TdlPath is an ordered list of steps with a search rule and an
 * optional control name, and TdlGotoRep holds alternative paths. Each class renders itself back to
 * text: steps are joined with ".", a branch selector runs straight into the next step, the control
 * name follows "->", and alternatives are separated by " ? ". appendRelativePath extends one path
 * by another and takes over that path's control name and rule.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DmDotNetCS
{
    public class TdlPathPart
    {
        #region Construction & state access
        public enum ElementType
        {
            root,
            levelUp,
            namedElement,
            numericElement,
            branchSelector,
            WildCard,
            Invalid
        }

        int m_numericVal;
        string m_namedVal;
        ElementType m_type;

        /// <summary>
        /// Used for named steps; the numeric value is set to 0.
        /// </summary>
        public TdlPathPart(ElementType initType, string name)
        {
            m_type = initType;
            m_numericVal = 0;
            m_namedVal = name;
        }

        /// <summary>
        /// Used for numeric, branch selector and other steps; the name stays null.
        /// </summary>
        public TdlPathPart(ElementType initType, int val)
        {
            m_type = initType;
            m_numericVal = val;
        }

        public override string ToString()
        {
            switch (m_type)
            {
                case ElementType.root:
                    return "/";
                case ElementType.levelUp:
                    return "^";
                case ElementType.namedElement:
                    return m_namedVal;
                case ElementType.numericElement:
                    return (m_numericVal).ToString();
                case ElementType.branchSelector:
                    // A branch selector prints as @(n), so 2 gives "@(2)".
                    return "@(" + (m_numericVal).ToString() + ")";
                case ElementType.WildCard:
                    return "*";
                default:
                    return "INVALID";
            }
        }
        public ElementType PartType { get { return m_type; } }

        /// <summary>
        /// get method. Make sure you have checked, that this element has a named value!
        /// </summary>
        public string NamedValue { get { return m_namedVal; } }

        /// <summary>
        /// get method. Make sure you have checked, that this element has a numeric value!
        /// </summary>
        public int NumericValue { get { return m_numericVal; } }

        #endregion Konstruktion
    }

    public class TdlPath
    {
        #region Construction & state access
        public enum PathSearchRule
        {
            exactMatch,
            exactMatchQueryUser,
            exactOrParentMatch,
            exactOrParentMatchQueryUser
        }

        List<TdlPathPart> m_pathElements = new List<TdlPathPart>();
        PathSearchRule m_rule;

        /// <summary>
        /// Null means there is no control part. Any non-null name, even an empty one, prints
        /// "-&gt;" and stops appendRelativePath from extending the path.
        /// </summary>
        String m_ControlName;

        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            // Starts as false so that no separator comes before the first step.
            bool doAppendSep = false;

            foreach (TdlPathPart pathPart in m_pathElements)
            {
                if (doAppendSep)
                    str.Append(".");

                str.Append(pathPart.ToString());

                switch (pathPart.PartType)
                {
                    case TdlPathPart.ElementType.root:
                    case TdlPathPart.ElementType.levelUp:
                    case TdlPathPart.ElementType.namedElement:
                    case TdlPathPart.ElementType.numericElement:
                    case TdlPathPart.ElementType.WildCard:
                        doAppendSep = true;
                        break;
                    // No dot follows a branch selector, so root, branch selector 2 and name x
                    // print as "/.@(2)x".
                    default: // case TdlPathPart::ElementType::branchSelector
                        doAppendSep = false;
                        break;
                }
            }
            if (m_ControlName != null)
            {
                str.Append("->");
                str.Append(m_ControlName);
            }

            return str.ToString();
        }

        public TdlPath(PathSearchRule rule)
        {
            m_rule = rule;
        }

        #endregion Konstruktion
        public void add(TdlPathPart element)
        {
            m_pathElements.Add(element);
        }
        public bool appendRelativePath(TdlPath relPath)
        {
            // A path that already ends in a control name cannot be extended; the call returns
            // false and changes nothing.
            if (m_ControlName != null)
            {
                return false;
            }

            List<TdlPathPart>.Enumerator it;
            for (it = relPath.pathElements.GetEnumerator(); it.MoveNext(); )
            {
                // Steps are added by reference, so both paths then share the same TdlPathPart
                // instances.
                m_pathElements.Add(it.Current);
            }
            // The appended path's control name and rule replace this path's own, even when that
            // control name is null.
            m_ControlName = relPath.ControlName;
            m_rule = relPath.m_rule;
            return true;
        }

        public PathSearchRule Rule { get { return m_rule; } }
        public bool isAbsolutePath
        {
            get
            {
                // A path counts as absolute only when its first step is root; an empty path is
                // relative.
                return (m_pathElements.Count > 0 && m_pathElements[0].PartType == TdlPathPart.ElementType.root);
            }
        }
        /// <summary>
        /// Returns the live list, so adding to it changes this path.
        /// </summary>
        public List<TdlPathPart> pathElements { get { return m_pathElements; } }

        public String ControlName
        {
            get { return m_ControlName; }
            set { m_ControlName = value; }
        }

    }
    public class TdlGotoRep
    {
        public TdlGotoRep()
        {
        }

        List<TdlPath> m_PathList = new List<TdlPath>();

        public List<TdlPath> PathList
        {
            get { return m_PathList; }
        }

        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            foreach (TdlPath pathElem in m_PathList)
            {
                // The builder is non-empty once a path has been written, so " ? " goes only
                // between alternatives; two paths "a" and "b" give "a ? b".
                if(str.Length > 0 )
                {
                    str.Append(" ? ");
                }
                str.Append(pathElem.ToString());
            }
            return str.ToString();
        }
    }

}
