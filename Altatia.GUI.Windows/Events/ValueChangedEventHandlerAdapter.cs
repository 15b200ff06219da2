/*
 * Gives an action a Slider's new value as an int each time the value changes. Map converts the
 * event's double NewValue with Toolkit.ToInt, so the old value is not passed on, and Add and
 * Remove manage the ValueChanged subscription.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Altatia.GUI.Events
{
	using Slider = System.Windows.Controls.Slider;
	internal sealed class ValueChangedEventHandlerAdapter : AbstractEventHandlerAdapter<Slider, RoutedPropertyChangedEventHandler<double>, Action<int>>
	{
		internal ValueChangedEventHandlerAdapter(Slider slider) : base(slider)
		{
			// intentionally left blank
		}

		protected override RoutedPropertyChangedEventHandler<double> Map(Action<int> action)
		{
			return (sender, e) => action(Toolkit.ToInt(e.NewValue));
		}

		protected override void Add(Slider slider, RoutedPropertyChangedEventHandler<double> handler)
		{
			slider.ValueChanged += handler;
		}

		protected override void Remove(Slider slider, RoutedPropertyChangedEventHandler<double> handler)
		{
			slider.ValueChanged -= handler;
		}
	}
}
