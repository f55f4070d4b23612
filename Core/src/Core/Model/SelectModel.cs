/*
 * Describes one selectable entry: a name, an optional numeric id, an optional Bluetooth device and
 * a TypeSelect kind that starts as None.
 */
using System;
using System.Collections.Generic;
using CORE.Extensions;
using CORE.Helpers;
using CORE.Language;
using CORE.Services.Dto;
using CORE.ViewModels;
using Plugin.BLE.Abstractions.Contracts;

namespace CORE.Model
{
	public class SelectModel
	{
		public TypeSelect Type { get; set; } = TypeSelect.None;

		public SelectModel()
		{

		}

		public SelectModel(string name)
		{
			Name = name;
		}

		public SelectModel(string name, int id)
		{
			Id = id;
			Name = name;
		}

		/// <summary>
		/// Id and Name can be set only through the constructors, and Id stays 0 when none is given.
		/// </summary>
		public int Id { get; private set; }
		public string Name { get; private set; }
		public IDevice BluetoothDevice { get; set; }

		public enum TypeSelect
		{
			Devices,
			DevicesWithouClose,
			List,
			Checks,
			Alert,
			AlertWithAction,
			Message,
			None
		}
	}
}
