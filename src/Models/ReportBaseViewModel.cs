/*
 * A report view model that adds nothing to the employee base view model.
 */
using FastReport.Utils;
using System;

namespace DraveLia.MyProjectName.Models;

public class ReportBaseViewModel<T>(IServiceProvider serviceProvider) : EmployeeBaseViewModel<T>(serviceProvider) where T : class;
