/*
 * Contract for hosted panels, letting the window know when to return.
 */
using System;
namespace TwofooCatcher
{
	public interface IIChContentPanel
	{
		event EventHandler BackButtonClicked;
	}
}
