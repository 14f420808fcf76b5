/*
 * Two cost calculation modes, Single at 0 and Multi at 1.
 */
using System;

public enum eCostCalcType
{
	Single,
	Multi
}
